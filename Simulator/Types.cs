namespace Simulator
{
    // Whether RunCmd waits for the started tool to exit.
    public enum Block
    {
        PROCESS_BLOCK,
        PROCESS_NOT_BLOCK
    }

    // Whether the player's tools are asked to run without their own windows.
    public enum Mode
    {
        SILENT,
        NORMAL
    }

    // The modifier values of user32's RegisterHotKey; SettingForm stores them as an int.
    public enum KeyModifier
    {
        None = 0,
        Alt = 1,
        Control = 2,
        Shift = 4
    }

    // The player's frontend window size as its getfesize reply gives it.
    public struct FrontendSize
    {
        public int Width;
        public int Height;
        public int ClientWidth;
        public int ClientHeight;
    }
}
