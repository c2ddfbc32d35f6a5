using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BrilaLix.hyperDroid.Common;
using BrilaLix.hyperDroid.Installer;

/// <summary>
/// Clicks through the installer's wizard as a user does, by InstallerUi's own buttons and handlers; for the
/// tests in their process and for this driver's Main in its own.
/// </summary>
public static class Wizard
{
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;

    public static T Get<T>(object o, string name) => (T)o.GetType().GetField(name, Any).GetValue(o);

    public static void Set(object o, string name, object value) => o.GetType().GetField(name, Any).SetValue(o, value);

    public static void Click(InstallerUi ui, string name) => Get<Button>(ui, name).PerformClick();

    // A handler taking (sender, EventArgs), such as a picture box's tick.
    public static void Call(InstallerUi ui, string name) => ui.GetType().GetMethod(name, Any).Invoke(ui, new object[] { null, EventArgs.Empty });

    // The folders of one install under root, as Program lays them out (InstallDir the Windows way).
    public static InstallerProperties Props(string root) => new InstallerProperties
    {
        InstallDir = root + @"\PF\",
        DataDir = Path.Combine(root, "Brilalix"),
        GameManagerDir = Path.Combine(root, "BrilalixGameManager"),
        InstallerExeName = "HD-DeployTool_KK_nt2_dt.exe",
        LogFilePath = Path.Combine(Environment.GetEnvironmentVariable("TEMP"), "BrilaLixInstaller.log"),
    };

    // Opens the wizard on props, its folder page on dataRoot (what Browse would pick).
    public static InstallerUi Open(InstallerProperties props, string dataRoot)
    {
        Logger.InitLog(props.LogFilePath);
        Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
        var ui = new InstallerUi(props);
        Set(ui, "commonAppData", dataRoot);
        Application.DoEvents();
        return ui;
    }

    // Next (and the folder page's Next when it shows), the ticks, Install; then waits for the completed or
    // the failed screen and returns it. A message box on the way is printed and closed.
    public static Panel Install(InstallerUi ui, params string[] ticks)
    {
        Click(ui, "mBtnTermsNext");
        if (Get<Panel>(ui, "mInstallDirPanel").Visible) Click(ui, "mBtnBrowseNext");
        foreach (string tick in ticks) Call(ui, tick);
        Click(ui, "mBtnInstall");
        Panel done = Get<Panel>(ui, "mInstallCompletedPanel"), failed = Get<Panel>(ui, "mInstallFailedPanel");
        for (DateTime end = DateTime.Now.AddMinutes(2); !done.Visible && !failed.Visible && DateTime.Now < end; Thread.Sleep(10))
        {
            Application.DoEvents();
            Form box = Application.OpenForms.Cast<Form>().ToArray().FirstOrDefault(f => f.Text.Contains("PreInstall Check Failed"));
            if (box != null && box.Visible)
            {
                Console.WriteLine(Get<string>(box, "msgbox_text"));
                box.BeginInvoke(new Action(box.Close));
            }
        }
        return done.Visible ? done : failed;
    }

    // The labels' texts of a screen, one a line.
    public static string Text(Panel panel) => string.Join("\n", panel.Controls.OfType<Label>().Select(l => l.Text));

    /// <summary>
    /// InstallerDriver ROOT [untick] [OemProperty=value ...]: installs the payload beside it in place, as
    /// Program does, and the data into ROOT through the wizard,
    /// prints the screen it ends on, then clicks Finish (after unticking "start" when asked), which ends
    /// the process with the installer's exit code.
    /// </summary>
    static int Main(string[] args)
    {
        foreach (string arg in args.Skip(1).Where(a => a.Contains("=")))
        {
            PropertyInfo p = typeof(Oem).GetProperty(arg.Substring(0, arg.IndexOf('=')));
            p.SetValue(Oem.Instance, Convert.ChangeType(arg.Substring(arg.IndexOf('=') + 1), p.PropertyType));
        }
        InstallerProperties props = Props(args[0]);
        props.InstallDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + @"\ProgramFiles\";
        InstallerUi ui = Open(props, args[0]);
        Console.WriteLine(Text(Install(ui)));
        if (args.Contains("untick")) Call(ui, "LaunchBrilalixChkClicked");
        Click(ui, "mBtnExit");
        return 99; // Finish did not end the process
    }
}
