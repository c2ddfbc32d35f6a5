using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Simulator;

/// <summary>
/// For the API tests: a temp Mono registry holding what an install of the app player leaves (two free
/// ports), and an API on the BS\ProgramFiles layout that the build puts beside the tests.
/// </summary>
public class PlayerFixture : IDisposable
{
    public static readonly string Temp = Path.Combine(Path.GetTempPath(), "ApiTests-" + Guid.NewGuid().ToString("N"));
    public readonly string Bs = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BS"), Logs = Path.Combine(Temp, "Logs");
    public readonly int Fe, Ag;
    public readonly API Api;

    // Before any registry use; children started later inherit it. A path set by an earlier fixture stays.
    static PlayerFixture()
    {
        if (Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH") == null)
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Temp, "registry"));
    }

    public PlayerFixture()
    {
        Fe = FreePort(new Random().Next(20000, 30000));
        Ag = FreePort(Fe + 1);
        Directory.CreateDirectory(Temp);
        Install();
        Api = new API(new RegistryInfo(), Bs, Logs);
    }

    // Below Linux's ephemeral range (32768-60999): polling a stopped player's port from there can connect a
    // socket to itself, which then hangs the request.
    static int FreePort(int port)
    {
        for (; ; port++)
            try
            {
                var l = new TcpListener(IPAddress.Loopback, port);
                l.Start();
                l.Stop();
                return port;
            }
            catch (SocketException) { }
    }

    public void Install()
    {
        using (RegistryKey k = Registry.LocalMachine.CreateSubKey(RegistryInfo.RegBasePath))
        {
            k.SetValue("Version", "2.2.27.5981");
            k.SetValue("InstallDir", AppDomain.CurrentDomain.BaseDirectory + "BS\\ProgramFiles\\");
            k.SetValue("LogDir", Path.Combine(Temp, "PlayerLogs"));
            k.SetValue("FrontendServerPort", Fe, RegistryValueKind.DWord);
            k.SetValue("AgentServerPort", Ag, RegistryValueKind.DWord);
        }
    }

    // Started by the API when the stand-in does not answer.
    public void Up()
    {
        try { State(); }
        catch (WebException) { Api.LaunchAppPlayer().WaitForExit(); }
    }

    public void Quit() => Api.RunCmd(Bs + "\\ProgramFiles\\HD-QuitMultiInstance.exe");

    // The player's whole state, from the stand-in's own /state.
    public JObject State() => JObject.Parse(new WebClient().DownloadString("http://localhost:" + Fe + "/state"));

    public string Apk(string package, int size)
    {
        string path = Path.Combine(Temp, package + ".apk");
        File.WriteAllBytes(path, new byte[size]);
        return path;
    }

    public static bool Wait(Func<bool> done)
    {
        for (int i = 0; i < 100 && !done(); i++) Thread.Sleep(100);
        return done();
    }

    public void Dispose()
    {
        Install();
        Quit();
        try { Directory.Delete(Temp, true); } catch { }
    }
}
