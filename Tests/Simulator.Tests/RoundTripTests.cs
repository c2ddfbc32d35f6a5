using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Win32;
using Simulator;
using Xunit;

/// <summary>
/// The Simulator deploys the app player with the bundled installer, launches it, drives it and
/// removes it, through the API as MainForm makes it (BS beside the program).
/// </summary>
public class RoundTripTests : IClassFixture<PlayerFixture>, IDisposable
{
    static readonly string Bs = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BS");
    static readonly string Pristine = Path.Combine(PlayerFixture.Temp, "BS-pristine");
    readonly PlayerFixture f;

    public RoundTripTests(PlayerFixture fixture)
    {
        f = fixture;
        // The installer copies the payload out of BS: keep a copy of BS to put back what a run leaves there.
        if (!Directory.Exists(Pristine)) Copy(Bs, Pristine);
        Registry.LocalMachine.DeleteSubKeyTree(RegistryInfo.RegBasePath, false);
        using (RegistryKey ndp = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full"))
            ndp.SetValue("Install", 1);
        Environment.SetEnvironmentVariable("TEMP", PlayerFixture.Temp);
        Environment.SetEnvironmentVariable("HOME", PlayerFixture.Temp);
        string winTools = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/WinTools/bin/Debug"));
        Environment.SetEnvironmentVariable("PATH", winTools + ":" + Environment.GetEnvironmentVariable("PATH"));
    }

    static void Copy(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
        foreach (string dir in Directory.GetDirectories(from)) Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
    }

    public void Dispose()
    {
        Copy(Pristine, Bs);
        foreach (string dir in new[] { "/usr/share/Brilalix", "/usr/share/BrilaLixSetup" })
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        f.Install();
    }

    [Fact]
    public void Install_Launch_Drive_Uninstall()
    {
        RegistryInfo reg = new RegistryInfo();
        API api = new API(reg, Bs, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs"));
        // A failed install would stop on the Simulator's message box, so it runs aside.
        // The second install finds this version installed and runs in recover mode (-r).
        for (int i = 0; i < 2; i++)
        {
            Task<int> install = Task.Run(() => api.InstallAppPlayer().ExitCode);
            Assert.True(install.Wait(120000));
            Assert.Equal(0, install.Result);
            Assert.Equal("2.2.27.5981", reg.Version);
        }
        // What UninstallAppPlayer expects: the program's folder (with its separator) + "BS\ProgramFiles\".
        Assert.Equal(Path.GetDirectoryName(typeof(API).Assembly.Location) + "/BS\\ProgramFiles\\", reg.InstallDir);
        api.LaunchAppPlayer().WaitForExit();
        api.SetVolume(4321);
        Assert.Equal(4321, api.GetVolume());
        Assert.Equal(0, api.UninstallAppPlayer(Mode.SILENT).ExitCode);
        Assert.Equal("", reg.Version);
        Assert.False(api.IsFrontendRunning());
        Assert.Null(api.UninstallAppPlayer());
    }
}
