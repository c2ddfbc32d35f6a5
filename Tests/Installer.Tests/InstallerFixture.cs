using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using BrilaLix.hyperDroid.Common;
using BrilaLix.hyperDroid.Installer;
using BrilaLix.hyperDroid.InstallerUtils;
using Microsoft.Win32;

/// <summary>
/// Per test: a temp root (TEMP, HOME, install folders), a registry with .NET 4 and no product, the payload
/// back beside the installer, the OEM file's settings. Once: a temp Mono registry (shared with children),
/// WinTools first on PATH, a pristine copy of the payload, one thread for the windows.
/// </summary>
public class InstallerFixture : IDisposable
{
    public static readonly string Out = AppBase(), Repo = Path.GetFullPath(Path.Combine(Out, "../../../../"));
    public const string Services = @"SYSTEM\CurrentControlSet\Services\", NetKey = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full";
    static readonly string Temp = Path.Combine(Path.GetTempPath(), "InstallerTests");
    public static readonly string Pristine = Path.Combine(Temp, "payload"), Payload = Path.Combine(Out, "ProgramFiles");
    static readonly BlockingCollection<Action> sUi = new BlockingCollection<Action>();
    public readonly string Root = Path.Combine(Temp, Guid.NewGuid().ToString("N"));
    public string TempDir => Path.Combine(Root, "tmp");
    public string Events => Path.Combine(Root, "events.txt");

    static InstallerFixture()
    {
        if (Directory.Exists(Temp)) Directory.Delete(Temp, true);
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Temp, "registry"));
        Environment.SetEnvironmentVariable("PATH", Path.Combine(Repo, "stubs/WinTools/bin/Debug") + ":" + Environment.GetEnvironmentVariable("PATH"));
        foreach (string dir in new[] { "ProgramFiles", "ProgramData" })
            Utils.CopyRecursive(Path.Combine(Out, dir), Path.Combine(Pristine, dir));
        new Thread(() => { foreach (Action a in sUi.GetConsumingEnumerable()) a(); }) { IsBackground = true }.Start();
    }

    // The test host's domain base has no separator at its end; the installer (as on Windows) expects one.
    static string AppBase()
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/";
        ((AppDomainSetup)typeof(AppDomain).GetProperty("SetupInformationNoCopy", BindingFlags.NonPublic | BindingFlags.Instance)
            .GetValue(AppDomain.CurrentDomain)).ApplicationBase = dir;
        return dir;
    }

    public InstallerFixture()
    {
        Directory.CreateDirectory(TempDir);
        Environment.SetEnvironmentVariable("TEMP", TempDir);
        Environment.SetEnvironmentVariable("HOME", Path.Combine(Root, "home"));
        InstallerUtils.DeleteBrilaLixFoldersAndRegistries(null, null, null);
        foreach (string key in new[] { Services, Strings.GMOldBasePath })
            Registry.LocalMachine.DeleteSubKeyTree(key, false);
        using (RegistryKey k = Registry.LocalMachine.CreateSubKey(NetKey))
            k.SetValue("Install", 1);
        foreach (string dir in new[] { "ProgramFiles", "ProgramData" })
        {
            if (Directory.Exists(Path.Combine(Out, dir)))
                Directory.Delete(Path.Combine(Out, dir), true);
            Utils.CopyRecursive(Path.Combine(Pristine, dir), Path.Combine(Out, dir));
        }
    }

    public void Dispose()
    {
        typeof(Oem).GetField("sInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Ui(() => { foreach (Form form in Application.OpenForms.Cast<Form>().ToArray()) form.Hide(); });
        // This test's root and the installer's fixed folders (in Mono's CommonApplicationData).
        foreach (string dir in new[] { Root, "/usr/share/Brilalix", "/usr/share/BrilaLixSetup", "/usr/share/BrilalixGameManager" })
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
    }

    // Runs on the one thread that owns the tests' windows (WinForms posts the worker's events there).
    public static void Ui(Action action)
    {
        ExceptionDispatchInfo error = null;
        using (var done = new ManualResetEventSlim())
        {
            sUi.Add(() => { try { action(); } catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); } done.Set(); });
            done.Wait();
        }
        error?.Throw();
    }

    // Through the wizard in this process into props' folders (before runs once it is open); the end screen's text.
    public string Install(InstallerProperties props, Action before = null)
    {
        string text = null;
        Ui(() =>
        {
            InstallerUi ui = Wizard.Open(props, Root);
            before?.Invoke();
            text = Wizard.Text(Wizard.Install(ui));
        });
        return text;
    }

    // An exe with this test's environment (killed after a minute); its exit code (8 bits) and output.
    public static (int code, string output) Run(string exe, string args)
    {
        using (Process p = Process.Start(new ProcessStartInfo(exe, args) { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = Out }))
        {
            if (!p.WaitForExit(60000)) p.Kill();
            p.WaitForExit();
            return (p.ExitCode, p.StandardOutput.ReadToEnd());
        }
    }

    public (int code, string output) Drive(params string[] args) =>
        Run(Path.Combine(Out, "InstallerDriver.exe"), Root + " " + string.Join(" ", args));

    // The cloud stand-in on a free port, writing Events; welcome is its welcome page (none when null).
    public Process Cloud(string welcome, out string url)
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        url = "http://127.0.0.1:" + port;
        Process p = Process.Start(new ProcessStartInfo(Path.Combine(Repo, "stubs/Cloud/bin/Debug/Cloud.exe"), port + " " + Events + " " + welcome)
            { UseShellExecute = false, RedirectStandardOutput = true });
        p.StandardOutput.ReadLine();
        return p;
    }

    public static string Reg(string name) => Utils.GetProductRegistryValue(name);

    public static void Service(string name, string image, bool markedForDeletion)
    {
        using (RegistryKey k = Registry.LocalMachine.CreateSubKey(Services + name))
        {
            k.SetValue("ImagePath", image);
            k.SetValue("State", 4);
            if (markedForDeletion) k.SetValue("DeleteFlag", 1);
        }
    }

    public static void Write(params string[] files)
    {
        foreach (string file in files)
            File.WriteAllText(Directory.CreateDirectory(Path.GetDirectoryName(file)).FullName + "/" + Path.GetFileName(file), file);
    }
}
