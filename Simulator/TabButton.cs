using System.Windows.Forms;

namespace Simulator
{
    // The flat buttons across the top of SettingForm that switch its panels.
    public class TabButton : Button
    {
    }
}
