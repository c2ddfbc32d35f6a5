/*
 * Calls the API class against a player that PlayerFixture installs, and checks each call's effect.
 * The checks read the fixture's State() dictionary, the registry version and the API's own running
 * checks. The fixture is shared by the class; the constructor reinstalls for every test, and each
 * test calls Quit or Up to start with the player down or up. Calls that might hang are bounded by
 * a 30 s wait, and modal message boxes are closed from a timer so the run continues.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Simulator;
using Xunit;

/// <summary>
/// The API's jobs, run through the app player stand-in in BS\ProgramFiles as the Simulator runs them.
/// </summary>
public class ApiTests : IClassFixture<PlayerFixture>
{
    /// <summary>
    /// GameActivity takes the form "package/package.MainActivity", which is what
    /// GetLatestDisplayedApp returns.
    /// </summary>
    const string Game = "com.example.game", GameActivity = Game + "/" + Game + ".MainActivity";
    readonly PlayerFixture f;
    readonly API api;

    public ApiTests(PlayerFixture fixture)
    {
        f = fixture;
        api = f.Api;
        // Reinstalls before every test, since some tests uninstall the player.
        f.Install();
    }

    [Fact]
    public void LaunchAppPlayer_BothModes_StartsServicesThatRunningChecksSee()
    {
        foreach (Mode m in new[] { Mode.NORMAL, Mode.SILENT })
        {
            f.Quit();
            Assert.False(api.IsFrontendRunning());
            Assert.False(api.IsAgentRunning());
            // Waits for the launcher process to end before the running checks. The window is
            // visible in both modes.
            api.LaunchAppPlayer(m).WaitForExit();
            Assert.True(api.IsFrontendRunning());
            Assert.True(api.IsAgentRunning());
            Assert.True((bool)f.State()["visible"]);
            Assert.True(api.CheckAppPlayerInitCompletely());
        }
    }

    [Fact]
    public void LaunchAppPlayerBackground_BothModes_StartPlayer()
    {
        f.Quit();
        // With no mode the agent starts but the window stays hidden; NORMAL also brings up the
        // frontend and shows it.
        api.LaunchAppPlayerBackground().WaitForExit();
        Assert.True(api.IsAgentRunning());
        Assert.False((bool)f.State()["visible"]);
        f.Quit();
        api.LaunchAppPlayerBackground(Mode.NORMAL).WaitForExit();
        Assert.True(api.IsFrontendRunning());
        Assert.True((bool)f.State()["visible"]);
    }

    [Fact]
    public void SetVolume_IsClamped_AndGetVolumeReadsIt()
    {
        f.Up();
        // The volume is clamped to 0..65535: 70000 reads back 65535, -5 reads 0, and 300 is kept.
        api.SetVolume(70000);
        Assert.Equal(65535, api.GetVolume());
        api.SetVolume(-5);
        Assert.Equal(0, api.GetVolume());
        api.SetVolume(300);
        Assert.Equal(300, api.GetVolume());
    }

    [Fact]
    public void FeSize_SetsAndGetsClientSize_DefaultFrontendSizeRestores()
    {
        f.Up();
        api.FeSize = new FrontendSize { ClientWidth = 800, ClientHeight = 450 };
        FrontendSize s = api.FeSize;
        Assert.Equal(new[] { 800, 450 }, new[] { s.ClientWidth, s.ClientHeight });
        // The outer size includes the window frame, so it exceeds the client size.
        Assert.True(s.Width > 800 && s.Height > 450);
        api.DefaultFrontendSize();
        s = api.FeSize;
        // The default frontend client size is 1280x720.
        Assert.Equal(new[] { 1280, 720 }, new[] { s.ClientWidth, s.ClientHeight });
    }

    [Fact]
    public void CallsThatWaitForSuccess_GiveUpWhenThePlayerIsDown()
    {
        f.Quit();
        // With the player down, each call must return within 30 s. The read gives an empty size
        // (ClientWidth 0).
        Assert.True(Task.Run(() => api.SetVolume(10)).Wait(30000));
        Assert.True(Task.Run(() => api.FeSize = new FrontendSize { ClientWidth = 800, ClientHeight = 450 }).Wait(30000));
        Task<FrontendSize> size = Task.Run(() => api.FeSize);
        Assert.True(size.Wait(30000));
        Assert.Equal(0, size.Result.ClientWidth);
    }

    [Fact]
    public void InstallAndUninstall_WithoutTheirTools_SayWhyAndReturnNull()
    {
        // This API points at a folder without the player's tools, so install and uninstall can't
        // find their command.
        var noTools = new API(new RegistryInfo(), Path.Combine(PlayerFixture.Temp, "no-BS"), f.Logs);
        var shown = new List<string>();
        // The message boxes are modal; this timer runs in their loop and closes each as the user would.
        var timer = new Timer { Interval = 100 };
        timer.Tick += (s, e) =>
        {
            foreach (Form box in Application.OpenForms.Cast<Form>().ToArray())
            {
                // Reads each open box's private msgbox_text field by reflection, then closes the
                // box.
                shown.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box));
                box.Close();
            }
        };
        timer.Start();
        try
        {
            Assert.Null(noTools.InstallAppPlayer());
            Assert.Null(noTools.UninstallAppPlayer());
        }
        finally
        {
            timer.Dispose();
        }
        Assert.Equal(new[] { "RunCmd :can't find the BS command.exe file!!!", "RunCmd :can't find the BS command.exe file!!!" }, shown);
    }

    [Fact]
    public void Shake_Close_Show_Hide_Zoom_ReachThePlayer()
    {
        f.Up();
        api.ShakeGuest(30);
        // A request of 30 is recorded as 10, and the no-argument call as 1.
        Assert.Equal(10, (int)f.State()["shake"]);
        api.ShakeGuest();
        Assert.Equal(1, (int)f.State()["shake"]);
        api.CloseFrontend();
        Assert.False((bool)f.State()["visible"]);
        api.ShowFrontend();
        Assert.True((bool)f.State()["visible"]);
        api.HideFrontend();
        Assert.False((bool)f.State()["visible"]);
        int zoom = (int)f.State()["zoom"];
        // Zooming in raises the level by one and records the point passed.
        api.Zoom("in", "100", "200");
        var st = f.State();
        Assert.Equal(new[] { zoom + 1, 100, 200 }, new[] { (int)st["zoom"], (int)st["zoomX"], (int)st["zoomY"] });
    }

    [Fact]
    public void InstallApp_BothBlockModes_Query_IsInstalled_UninstallApp()
    {
        f.Up();
        // PROCESS_BLOCK returns the process after it ends, so ExitCode can be read. The default
        // mode below needs an explicit WaitForExit.
        Assert.Equal(0, api.InstallApp(f.Apk("com.example.maps", 321), Block.PROCESS_BLOCK).ExitCode);
        var list = new List<AppInfo>();
        api.QueryInstalledAppList(list);
        AppInfo maps = Assert.Single(list, a => a.package == "com.example.maps");
        // Version code 321 shows as "1.321"; the app name is the package's last segment.
        Assert.Equal(new[] { "1.321", "maps" }, new[] { maps.version, maps.appname });
        Assert.True(api.isAppInstalled("com.example.maps"));
        Assert.True(api.UninstallApp("com.example.maps"));
        Assert.False(api.isAppInstalled("com.example.maps"));
        // Uninstalling a package that isn't there returns false.
        Assert.False(api.UninstallApp("com.example.maps"));
        Process p = api.InstallApp(f.Apk("com.example.mail", 10));
        p.WaitForExit();
        Assert.True(api.isAppInstalled("com.example.mail"));
    }

    [Fact]
    public void LaunchApp_GetLatestDisplayedApp_InitCheck_GoHome_GoBack_ClearAppData_StopApp()
    {
        f.Up();
        api.InstallApp(f.Apk(Game, 64), Block.PROCESS_BLOCK);
        Assert.Equal(0, api.LaunchApp(Game, Game + ".MainActivity").ExitCode);
        Assert.Equal(GameActivity, api.GetLatestDisplayedApp());
        // The init check is false while the game is in front and true once the launcher is.
        Assert.False(api.CheckAppPlayerInitCompletely());
        api.GoHome();
        Assert.Contains("launcher", api.GetLatestDisplayedApp());
        Assert.True(api.CheckAppPlayerInitCompletely());
        api.GoBack();
        Assert.Equal(GameActivity, api.GetLatestDisplayedApp());
        // The game must have data before the clear, so the drop to 0 is observable.
        Assert.True((int)f.State()["apps"][Game]["data"] > 0);
        api.ClearAppData(Game);
        Assert.Equal(0, (int)f.State()["apps"][Game]["data"]);
        Assert.True(api.StopApp(Game));
        Assert.NotEqual(GameActivity, api.GetLatestDisplayedApp());
        // Stopping an app that isn't running returns false.
        Assert.False(api.StopApp(Game));
    }

    [Fact]
    public void KeyMapState_LaunchKeyMapTool_RefreshAppKeymapCfg()
    {
        f.Quit();
        f.Up();
        api.SetKeyMapState(false);
        Assert.False(api.GetKeyMapState());
        api.SetKeyMapState(true);
        Assert.True(api.GetKeyMapState());
        // The package part of "package/activity", which the key map calls must act on.
        string app = api.GetLatestDisplayedApp().Split('/')[0];
        api.LaunchKeyMapTool();
        Assert.Equal(app, (string)f.State()["keymapTool"]);
        api.RefreshAppKeymapCfg();
        Assert.Equal(app, (string)f.State()["keymapRefreshed"]);
    }

    [Fact]
    public void GenerateLogs_WritesThePlayerLogIntoTheLogFolder()
    {
        f.Up();
        string log = Path.Combine(f.Logs, "Player.log");
        if (File.Exists(log)) File.Delete(log);
        api.GenerateLogs();
        Assert.True(PlayerFixture.Wait(() => File.Exists(log) && File.ReadAllText(log).Contains("player started")));
    }

    [Fact]
    public void UninstallAppPlayer_BothModes_StopsPlayerAndEmptiesVersion()
    {
        foreach (Mode m in new[] { Mode.SILENT, Mode.NORMAL })
        {
            f.Install();
            f.Up();
            Assert.Equal(0, api.UninstallAppPlayer(m).ExitCode);
            // After uninstall in either mode, the registry version reads as an empty string and
            // the frontend is down.
            Assert.Equal("", new RegistryInfo().Version);
            Assert.False(api.IsFrontendRunning());
        }
    }
}
