namespace BrilaLix.hyperDroid.Common
{
    /// <summary>
    /// Registry paths, service names and other names the installer and the product share.
    /// </summary>
    public static class Strings
    {
        // HKLM key of the product: Version, InstallDir, DataDir, LogDir, the service ports and the
        // GL values. The Simulator's RegistryInfo reads the same key.
        public const string RegBasePath = @"SOFTWARE\BrilaLix\hyperDroid";
        // Key of the game manager that earlier versions installed on their own.
        public const string GMOldBasePath = @"SOFTWARE\BrilaLixGameManager";
        public const string GMConfigPath = @"SOFTWARE\BrilaLix\hyperDroid\GameManager\Config";

        public const string BstHypervisorDrvName = "BrilaLixHypervisor";
        public const string BstHDPlusDrvName = "BrilaLixHDPlus";
        public const string AndroidServiceName = "BrilaLixAndroidService";
        public const string BstLogRotatorServiceName = "BrilaLixLogRotatorService";

        public const string BrilalixGameManagerFolderName = "BrilalixGameManager";
        // Argument of the taskbar tool that pins the product's shortcut.
        public const string PinToTaskBar = "pin";

        // The product version this installer deploys, from its assembly.
        public static string ProductVersion
        {
            get { return typeof(Strings).Assembly.GetName().Version.ToString(); }
        }

        // The vendor's cloud, from the OEM settings file.
        public static string ChannelsUrl
        {
            get { return Oem.Instance.ChannelsUrl; }
        }
    }
}
