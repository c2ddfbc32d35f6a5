/*
 * Checks the settings dialog through a real MainForm. Each test copies the shipped
 * Simulator.App.config over the assembly's config file, opens the main form and clicks its setting
 * button, then reaches the dialog's private controls and handlers by reflection. Results are
 * judged by what a new MainForm shows after Restart, the saved config, the player's State() and
 * the user32 StubHotKeyRegistered query. Dispose closes the main form for real and disposes every
 * open form, so each Start builds fresh windows.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Simulator;
using Xunit;

/// <summary>
/// The settings dialog's jobs, through SettingForm and MainForm as the program joins them; each test
/// starts from the shipped App.config and a restart is a new MainForm.
/// </summary>
public class SettingFormTests : IClassFixture<PlayerFixture>, IDisposable
{
    [DllImport("user32.dll")]
    static extern int StubHotKeyRegistered(uint mods, uint vk);

    static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
    /// <summary>
    /// The config file next to the assembly, where the app reads and saves its settings.
    /// </summary>
    static readonly string Config = typeof(MainForm).Assembly.Location + ".config";
    readonly PlayerFixture f;
    MainForm main;
    SettingForm dialog;

    public SettingFormTests(PlayerFixture fixture)
    {
        f = fixture;
        f.Install();
        // Overwritten so settings saved by earlier tests don't carry over.
        File.Copy(Path.Combine(Dir, "Simulator.App.config"), Config, true);
        Start();
    }

    void Start()
    {
        main = new MainForm();
        main.Show();
        ((Button)main.Controls["btnSetting"]).PerformClick();
        // The dialog is MainForm's private settingForm field, the instance that the button showed.
        dialog = Get<SettingForm>(main, "settingForm");
        // Runs pending window messages before any test reads the controls.
        Application.DoEvents();
    }

    void Restart()
    {
        Dispose();
        // The new MainForm reads its settings back from the saved config.
        Start();
    }

    public void Dispose()
    {
        // Set so Close really ends the form; without it Close only hides it, as the close button
        // test shows.
        main.isMainFormExit = true;
        main.Close();
        foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            form.Dispose();
    }

    static T Get<T>(object o, string name) =>
        (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);

    static void Call(object o, string name, params object[] args) =>
        o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, args);

    T Control<T>(string name) => Get<T>(dialog, name);

    // As the user does: show the button's tab, then click it.
    void Click(string tab, string button)
    {
        // The tab goes first because PerformClick raises Click only when the button can be
        // selected, which needs its panel shown.
        Control<TabButton>(tab).PerformClick();
        Control<Button>(button).PerformClick();
        Application.DoEvents();
    }

    string Setting(string key) =>
        System.Xml.Linq.XDocument.Load(Config).Descendants("add").First(e => (string)e.Attribute("key") == key).Attribute("value").Value;

    [Fact]
    public void SettingDialog_OpensFromMainWindow_AndCloseOnlyHidesIt()
    {
        Assert.True(dialog.Visible);
        ((Button)Control<Button>("btnClose")).PerformClick();
        Assert.False(dialog.Visible);
        Assert.False(dialog.IsDisposed);
        ((Button)main.Controls["btnSetting"]).PerformClick();
        // Closing only hid it, so the button shows the same instance again.
        Assert.Same(dialog, Get<SettingForm>(main, "settingForm"));
        Assert.True(dialog.Visible);
    }

    [Fact]
    public void Tabs_ShowOnlyTheirPanel()
    {
        string[] tabs = { "TabButGeneralSetting", "TabButAdvanceSetting", "TabButHdwareInfo", "TabButAbout" };
        string[] panels = { "pnlGeneralSetting", "pnlAdvanceSetting", "pnlHdwareInfo", "pnlAbout" };
        // Going right to left, each click must switch the shown panel away from the previous one.
        for (int i = tabs.Length - 1; i >= 0; i--)
        {
            Control<TabButton>(tabs[i]).PerformClick();
            for (int j = 0; j < panels.Length; j++)
                Assert.Equal(i == j, Control<Panel>(panels[j]).Visible);
            Assert.Equal(dialog.selectedColor, Control<TabButton>(tabs[i]).BackColor);
        }
    }

    [Fact]
    public void HardwareTab_ShowsThisMachine()
    {
        string os = File.ReadAllLines("/etc/os-release").First(l => l.StartsWith("PRETTY_NAME=")).Substring(12).Trim('"');
        // The total memory in kB is the second non-empty token on the first line of /proc/meminfo.
        long memKb = long.Parse(File.ReadAllLines("/proc/meminfo")[0].Split(' ').Where(s => s.Length > 0).ElementAt(1));
        Assert.Equal(os, Control<Label>("labelOS").Text);
        // E.g. 8000000 kB / 1024 = 7812.5; Math.Round rounds to even, giving "7812 MB".
        Assert.Equal(Math.Round(memKb / 1024.0) + " MB", Control<Label>("labelMemorySize").Text);
        Assert.Contains("Logical Processors: " + Environment.ProcessorCount, Control<Label>("labelCPU_Number").Text);
        Assert.Equal(Environment.Is64BitOperatingSystem ? "x64" : "x86", Control<Label>("labelSysArch").Text);
    }

    [Fact]
    public void BossKey_IsShownSavedRegistered_AndTogglesTheMainWindow()
    {
        // Ctrl+F5 is shown as "Ctrl + F5", registered with modifier 2 and saved as "2".
        Call(dialog, "textBoxBossKey_KeyDown", null, new KeyEventArgs(Keys.Control | Keys.F5));
        Assert.Equal("Ctrl + F5", Control<TextBox>("textBoxBossKey").Text);
        Assert.Equal(1, StubHotKeyRegistered(2, (uint)Keys.F5));
        Assert.Equal("2", Setting("KeyModifier"));
        // A hot key message with id 1; each pass through WndProc toggles the main window.
        Message hotKey = Message.Create(main.Handle, 0x0312, (IntPtr)1, IntPtr.Zero);
        Call(main, "WndProc", hotKey);
        Assert.False(main.Visible);
        Call(main, "WndProc", hotKey);
        Assert.True(main.Visible);
        Restart();
        Assert.Equal(KeyModifier.Control, main.K_Modifier);
        Assert.Equal(Keys.F5, main.K_KeyCode);
        Assert.Equal("Ctrl + F5", Control<TextBox>("textBoxBossKey").Text);
        Assert.Equal(1, StubHotKeyRegistered(2, (uint)Keys.F5));
    }

    [Fact]
    public void CloseButton_HidesToNotificationArea_OrExitsWhenChosen()
    {
        // With the default close choice, Close hides the window and shows the notification icon.
        main.Close();
        Assert.False(main.IsDisposed);
        Assert.False(main.Visible);
        Assert.True(Get<NotifyIcon>(main, "notifyIcon").Visible);
        main.Show();
        Control<RadioButton>("radioBtnExit").Checked = true;
        Restart();
        Assert.True(Control<RadioButton>("radioBtnExit").Checked);
        main.Close();
        // With exit chosen and kept across the restart, Close now disposes the form.
        Assert.True(main.IsDisposed);
    }

    [Fact]
    public void Resolutions_SizeMainWindowAndFrontend_AndSizeMemorySurvivesRestart()
    {
        f.Up();
        foreach (string size in new[] { "1600_900", "1136_640", "1920_1080", "1280_720" })
        {
            // Each size sets the main window's client size and the frontend width. The last one,
            // 1280x720, is what a restart restores while size memory is on.
            Control<RadioButton>("radioButton_" + size).Checked = true;
            int[] wh = size.Split('_').Select(int.Parse).ToArray();
            Assert.Equal(new Size(wh[0], wh[1]), main.ClientSize);
            Assert.Equal(wh[0], f.Api.FeSize.ClientWidth);
        }
        Restart();
        Assert.Equal(new Size(1280, 720), main.ClientSize);
        Control<CheckBox>("checkBoxWinMemory").Checked = false;
        Restart();
        // With size memory off, a restart uses DefaultResolution.
        Assert.Equal(MainForm.DefaultResolution, main.ClientSize);
    }

    [Fact]
    public void RestoreDefaultSize_SetsDefaultAndStopsSizeMemory()
    {
        Control<RadioButton>("radioButton_1136_640").Checked = true;
        Control<Button>("btnRestoreDefSize").PerformClick();
        // Restore sets 1600x900 and turns size memory off, so the next start uses
        // DefaultResolution.
        Assert.Equal(new Size(1600, 900), main.ClientSize);
        Assert.False(main.isMainWinSizeRemember);
        Restart();
        Assert.Equal(MainForm.DefaultResolution, main.ClientSize);
    }

    [Fact]
    public void GameMessages_PopUpWhenTicked_AndAtNextStart()
    {
        Control<CheckBox>("checkBoxRcvMess").Checked = true;
        // Ticking the box pops up a form whose first control shows popupGameMsg. With the box kept
        // on, the next start pops one again after DoEvents.
        Assert.Contains(Application.OpenForms.Cast<Form>(), form => form is PopUpForm && form.Controls[0].Text == main.popupGameMsg);
        Restart();
        Assert.True(Control<CheckBox>("checkBoxRcvMess").Checked);
        Application.DoEvents();
        Assert.Contains(Application.OpenForms.Cast<Form>(), form => form is PopUpForm);
    }

    [Fact]
    public void Shake_ReachesThePlayerOnlyWhenEnabled()
    {
        f.Up();
        Control<CheckBox>("checkBoxEnableShake").Checked = false;
        // The restart makes MainForm read the off setting, so Shake leaves 0. Ticking it again
        // takes effect without a restart.
        Restart();
        main.Shake();
        Assert.Equal(0, (int)f.State()["shake"]);
        Control<CheckBox>("checkBoxEnableShake").Checked = true;
        main.Shake();
        Assert.Equal(1, (int)f.State()["shake"]);
    }

    [Fact]
    public void CopyButtons_PutTextOnClipboard_AndShowTheMessage()
    {
        Click("TabButAbout", "btnCopyQQ");
        // The copy puts qqGroup on the clipboard and shows TransForm.
        Assert.Equal(main.qqGroup, Clipboard.GetText());
        Assert.True(main.TransForm.Visible);
        Click("TabButHdwareInfo", "btnCopySysHardwareInfo");
        // The hardware text begins with the CPU model line, ended by CRLF.
        Assert.StartsWith(Control<Label>("labelCPU_model").Text + "\r\n", Clipboard.GetText());
    }

    [Fact]
    public void Links_OpenTheConfiguredAddress()
    {
        // Mono's shell execute first runs the address as a program path from the current folder
        // (Mono 6.8 then never reaches xdg-open); a program at that path records each opening.
        string cwd = Path.Combine(PlayerFixture.Temp, "open"), opened = Path.Combine(cwd, "opened");
        Directory.CreateDirectory(Path.Combine(cwd, "http:", "127.0.0.1:9"));
        foreach (string page in new[] { "chat", "site" })
        {
            File.WriteAllText(Path.Combine(cwd, "http:", "127.0.0.1:9", page), "#!/bin/sh\necho \"$0\" >> '" + opened + "'\n");
            // The script must be executable to run.
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(cwd, "http:", "127.0.0.1:9", page)).WaitForExit();
        }
        string oldCwd = Environment.CurrentDirectory;
        Environment.CurrentDirectory = cwd;
        try
        {
            // The chat button opens the service address; the website link opens the website it shows.
            main.ServiceUrl = "http://127.0.0.1:9/chat";
            main.WebSite = "http://127.0.0.1:9/site";
            Click("TabButAbout", "btnOnlineChat");
            // Waits for the first line before the second click, which fixes the order checked
            // below.
            Assert.True(PlayerFixture.Wait(() => File.Exists(opened) && File.ReadAllLines(opened).Length == 1));
            Call(dialog, "linkLabelWebSite_LinkClicked", null, null);
            Assert.True(PlayerFixture.Wait(() => File.ReadAllLines(opened).Length == 2));
            Assert.Equal(new[] { "chat", "site" }, File.ReadAllLines(opened).Select(Path.GetFileName));
        }
        finally
        {
            Environment.CurrentDirectory = oldCwd;
        }
    }

    [Fact]
    public void GenerateLogsAndUninstall_RunThePlayersTools()
    {
        string logs = Path.Combine(Dir, "Logs");
        // Clearing Logs means the wait below sees only files the handler makes.
        if (Directory.Exists(logs)) Directory.Delete(logs, true);
        f.Up();
        // The designer keeps both buttons hidden; their handlers are what a click runs.
        Call(dialog, "btnGeneLog_Click", null, EventArgs.Empty);
        Assert.True(PlayerFixture.Wait(() => Directory.Exists(logs) && Directory.GetFiles(logs).Length > 0));
        Call(dialog, "btnUnInstallAppPlayer_Click", null, EventArgs.Empty);
        // Uninstalling clears the registry version and stops the frontend.
        Assert.Equal("", new RegistryInfo().Version);
        Assert.False(f.Api.IsFrontendRunning());
    }
}
