/*
 * Runs the installer end to end on a prepared root and checks what it leaves behind. Some tests
 * drive InstallerUi and its background worker in this process; others run the built installer exe
 * or the wizard driver as a child process and read its exit code, output and log. Each test first
 * lays down its starting state through fixture helpers: registry values, files under Root, TempDir
 * or the data folder, and flags on Oem.Instance. It then checks the registry under
 * Strings.RegBasePath, the service keys, the deployed folders and the logs. Earlier and Upgrade
 * build a previous install whose folders the upgrade tests expect to be moved aside, restored or
 * put back. Tests that can start the player run HD-QuitMultiInstance.exe in a finally block, so
 * the next test starts with it down.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using BrilaLix.hyperDroid.Common;
using BrilaLix.hyperDroid.Installer;
using Microsoft.Win32;
using Xunit;

/// <summary>
/// The installer's jobs through InstallerUi's worker and the classes as Program joins them: in this process,
/// or, where the path ends the process, through the installer exe or the wizard driver.
/// </summary>
public class InstallerTests : InstallerFixture
{
    /// <summary>
    /// The installer exe in the fixture's Out folder. Tests run it with -s, with -s -l (which must
    /// also start the player) and with -s -r (recover mode).
    /// </summary>
    static readonly string Exe = Path.Combine(Out, "HD-DeployTool_KK_nt2_dt.exe");
    /// <summary>
    /// Each entry is a folder plus one file, so writing them creates the folders too. TempBackups
    /// lists the same three in the same order, under the names they take in TempDir. Skip(2) keeps
    /// only the Gadget pair.
    /// </summary>
    static readonly string[] UserData = { "Android/Data.sparsefs/d", "Android/SDCard.sparsefs/s", "UserData/Gadget/g" };
    static readonly string[] TempBackups = { "BST_Data.sparsefs_backup/d", "BST_SDCard.sparsefs_backup/s", "Gadget_backup/g" };
    /// <summary>
    /// The four service keys whose ImagePath a good install points into InstallDir, and which a
    /// failed fresh install must leave absent.
    /// </summary>
    static readonly string[] AllServices = { "BrilaLixHypervisor", "BrilaLixHDPlus", "BrilaLixAndroidService", "BrilaLixLogRotatorService" };

    /// <summary>
    /// The folder that holds p.InstallDir for Props(Root); AssertEarlierVersionInPlace looks for
    /// old.dll here.
    /// </summary>
    string PF => Path.Combine(Root, "PF");
    /// <summary>
    /// The installer's own log in TempDir. It is distinct from p.LogFilePath and from the copy
    /// under DataDir/Logs.
    /// </summary>
    string Log => Path.Combine(TempDir, "BrilaLixInstaller.log");

    /// <summary>
    /// Prefixes each relative path with dir; e.g. In("/d", {"a/b"}) gives {"/d/a/b"}.
    /// </summary>
    string[] In(string dir, IEnumerable<string> files) => files.Select(f => Path.Combine(dir, f)).ToArray();

    // An earlier version: registry, InstallDir, DataDir (user data, a stale file), its own game manager.
    void Earlier(string installDir, string dataDir, string gameManagerDir, bool androidPair = true)
    {
        using (RegistryKey k = Registry.LocalMachine.CreateSubKey(Strings.RegBasePath))
        {
            k.SetValue("Version", "2.2.0.1");
            k.SetValue("InstallDir", installDir);
            k.SetValue("DataDir", dataDir);
        }
        using (RegistryKey k = Registry.LocalMachine.CreateSubKey(Strings.GMOldBasePath))
            k.SetValue("InstallDir", gameManagerDir);
        // With androidPair false, Skip(2) drops both Android folders, so only Gadget, the old log
        // and stale.txt exist. stale.txt is not user data, so the upgrade test can check it does
        // not come back.
        Write(In(dataDir, UserData.Skip(androidPair ? 0 : 2).Concat(new[] { "Logs/old.log", "stale.txt" })));
        // installDir must end in a separator, as inst + @"\ProgramFiles\" does. The backslashes
        // become slashes so old.dll lands inside that folder on this file system.
        Write(installDir.Replace('\\', '/') + "old.dll", Path.Combine(gameManagerDir, "gm.txt"));
    }

    // That version in Root, to upgrade in this process with the game manager flag on.
    InstallerProperties Upgrade()
    {
        InstallerProperties p = Wizard.Props(Root);
        p.IsUpgradeScenario = true;
        p.PrevVersionGameManagerDir = Path.Combine(Root, "OldGM");
        // With this flag the upgrade also backs up and moves the game manager folder. That is why
        // PrevVersionGameManagerDir is set here and checked afterwards.
        Oem.Instance.IsOemWithGameManagerData = true;
        // Sends any channel request to a loopback port rather than off the machine.
        Oem.Instance.ChannelsUrl = "http://127.0.0.1:1";
        // Runs after the properties are set, so it writes into the very folders the installer will
        // back up.
        Earlier(p.InstallDir, p.DataDir, p.PrevVersionGameManagerDir);
        return p;
    }

    void AssertEarlierVersionInPlace(InstallerProperties p)
    {
        Assert.Equal("2.2.0.1", Reg("Version"));
        Assert.All(In(p.DataDir, UserData).Concat(new[] { Path.Combine(PF, "old.dll"), Path.Combine(p.PrevVersionGameManagerDir, "gm.txt") }),
            f => Assert.True(File.Exists(f), f));
        // ".old" is where the backup step moves each folder. None may remain after a rollback or a
        // failed backup.
        Assert.All(new[] { "PF", "Brilalix", "OldGM" }, d => Assert.False(Directory.Exists(Path.Combine(Root, d + ".old"))));
    }

    [Fact]
    public void WizardInstallsAndRecordsEachStep()
    {
        InstallerProperties p = Wizard.Props(Root);
        var stages = new List<string>();
        string end = null;
        Ui(() =>
        {
            // This path lies under a file, so it can't be created. Browse-Next then shows the
            // permission-denied label and keeps the folder panel up.
            InstallerUi ui = Wizard.Open(p, "/etc/hostname/x");
            // Subscribed before any click, so every stage name the worker reports is recorded.
            Wizard.Get<BackgroundWorker>(ui, "bwInstallProduct").ProgressChanged += (s, e) => stages.Add((string)e.UserState);
            Wizard.Click(ui, "mBtnTermsNext");
            Wizard.Click(ui, "mBtnBrowseNext");
            Assert.True(Wizard.Get<Label>(ui, "mLblPermissionDenied").Visible && Wizard.Get<Panel>(ui, "mInstallDirPanel").Visible);
            Wizard.Set(ui, "commonAppData", Root);
            // Both boxes are clicked before installing; the registry then records "0" for AppComm
            // and AppStoreAccess.
            end = Wizard.Text(Wizard.Install(ui, "AppStoreAccessChkClicked", "AppCommChkClicked"));
        });
        Assert.Contains("Installation completed", end);
        // Distinct keeps first occurrences in order, so this checks the stage order as well as the
        // set of stages.
        Assert.Equal(new[] { "PRE_INSTALL_CHECKS", "COPY_BRILALIX_FILES_FOLDERS", "CREATE_BRILALIX_REGISTRY", "CREATE_BRILALIX_SERVICES",
            "RESTORE_BRILALIX_BACKUP", "CREATE_SHORTCUTS" }, stages.Distinct());
        Assert.Equal(new[] { Strings.ProductVersion, p.InstallDir, p.DataDir, "0", "0" }, new[] { "Version", "InstallDir", "DataDir", "AppComm", "AppStoreAccess" }.Select(Reg));
        Assert.True(File.Exists(Path.Combine(PF, "HD-StartLauncher.exe")) && File.Exists(Path.Combine(p.DataDir, "Locales", "i18n.en-US.txt")));
        Assert.All(AllServices, s => Assert.StartsWith(p.InstallDir, (string)Registry.LocalMachine.OpenSubKey(Services + s).GetValue("ImagePath")));
        // The URL reservations are keyed by the ports the install stored, and each one is granted
        // to Everyone.
        using (RegistryKey acl = Registry.LocalMachine.OpenSubKey(Services + @"HTTP\Parameters\UrlAclInfo"))
            Assert.All(new[] { "FrontendServerPort", "AgentServerPort" }, port => Assert.Equal("Everyone", acl.GetValue("http://127.0.0.1:" + Reg(port) + "/")));
        Assert.All(new[] { "Desktop", ".local/share/Start Menu/Programs" }, d => Assert.True(File.Exists(Path.Combine(Root, "home", d, "BrilaLix.lnk"))));
        // As the Shell Link format lays it out: a 0x4C-byte header, then LinkInfo with the local base path at its offset 16.
        byte[] lnk = File.ReadAllBytes(Path.Combine(Root, "home/Desktop/BrilaLix.lnk"));
        int basePath = 76 + BitConverter.ToInt32(lnk, 76 + 16);
        Assert.Equal(0x4C, BitConverter.ToInt32(lnk, 0));
        // The path runs from basePath to the first zero byte, so it is read as a NUL-terminated
        // string.
        Assert.Equal(Path.Combine(p.InstallDir, "HD-StartLauncher.exe"), Encoding.Default.GetString(lnk, basePath, Array.IndexOf(lnk, (byte)0, basePath) - basePath));
        Assert.True(File.Exists(Path.Combine(p.DataDir, "Logs", "installer.log")));
        // This is the log the install wrote at p.LogFilePath; a copy must also exist under
        // DataDir/Logs.
        string log = File.ReadAllText(p.LogFilePath);
        Assert.All(new[] { "compatibility = 0", "Moving srcDir", "Created registry", "CreateService SUCCESS", "Creating shortcut",
            "URL reservation successfully added", "Installation successfully completed" }, step => Assert.Contains(step, log));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void FinishStartsThePlayerWhenTicked(bool start)
    {
        (int code, string output) = Drive(start ? "" : "untick");
        try
        {
            Assert.Contains("Installation completed", output);
            Assert.Equal(0, code);
            // PlayerUp waits only when a player is expected, so the unticked case costs one probe.
            Assert.Equal(start, PlayerUp(start));
        }
        finally
        {
            Run(Path.Combine(Payload, "HD-QuitMultiInstance.exe"), "");
        }
    }

    // Whether the installed player's frontend answers (waiting for it up to 10 s when it is expected).
    static bool PlayerUp(bool expected)
    {
        bool up = false;
        // Up to 50 probes 200 ms apart (10 s) when expected, otherwise one. The sleep sits in the
        // loop increment, so it also follows the final probe. A WebException, such as nothing
        // listening, counts as not up.
        for (int i = 0; i < (expected ? 50 : 1) && !up; i++, Thread.Sleep(200))
            try { up = new WebClient().DownloadString("http://127.0.0.1:" + Reg("FrontendServerPort") + "/ping").Contains("true"); } catch (WebException) { }
        return up;
    }

    [Theory]
    [InlineData("-s")]
    [InlineData("-s -l")]
    public void SilentInstallShowsNoWindowExitsWithTheResultAndStartsThePlayerWhenAsked(string args)
    {
        try
        {
            Assert.Equal(0, Run(Exe, args).code);
            // The install dir is Out without its trailing slash plus \ProgramFiles\, the payload
            // beside the exe. E.g. Out "/t/out/" gives "/t/out\ProgramFiles\".
            Assert.Equal(Out.TrimEnd('/') + @"\ProgramFiles\", Reg("InstallDir"));
            Assert.Equal(Strings.ProductVersion, Reg("Version"));
            string log = File.ReadAllText(Log);
            Assert.Contains("Not showing UI", log);
            // Case matters: "Not showing UI" does not contain "Showing UI", so this check and the
            // one above don't clash.
            Assert.DoesNotContain("Showing UI", log);
            Assert.Equal(args.Contains("-l"), PlayerUp(args.Contains("-l")));
        }
        finally
        {
            Run(Path.Combine(Payload, "HD-QuitMultiInstance.exe"), "");
        }
    }

    [Theory]
    [InlineData(true, true)]
    [InlineData(false, false)]
    public void UpgradeMovesTheOldFoldersAsideRestoresUserDataAndDropsTheBackups(bool androidPair, bool gameManagerFolder)
    {
        // The installer's folder copied (game manager flag on, a failed data restore fails the upgrade) and the
        // earlier version in place there, its data folder chosen away from the default, its game manager folder kept or gone.
        string inst = Path.Combine(Root, "inst"), data = Path.Combine(Root, "D/Brilalix"), gm = Path.Combine(Root, "OldGM");
        // Works on a copy of the build output, so the Oem.cfg edits below stay out of the shared
        // build.
        Utils.CopyRecursive(Path.Combine(Repo, "Installer/bin/Debug"), inst);
        // The leading newline keeps the first appended setting off the file's last line.
        File.AppendAllText(Path.Combine(inst, "Oem.cfg"), "\nIsOemWithGameManagerData=true\nIsRestoreDataFailureUpgradeFailure=true\nChannelsUrl=http://127.0.0.1:1\n");
        Earlier(inst + @"\ProgramFiles\", data, gm, androidPair);
        // The registry still names the game manager folder, but it no longer exists.
        if (!gameManagerFolder) Directory.Delete(gm, true);
        Assert.Equal(0, Run(Path.Combine(inst, "HD-DeployTool_KK_nt2_dt.exe"), "-s").code);
        Assert.Equal(new[] { Strings.ProductVersion, data }, new[] { "Version", "DataDir" }.Select(Reg));
        // The registry backup file is left in TempDir after a successful upgrade.
        Assert.True(File.Exists(Path.Combine(TempDir, "SOFTWARE_BrilaLix_hyperDroid.regbak")));
        // The game manager data ends up in BrilalixGameManager beside the data folder, and only
        // when the old folder existed.
        Assert.All(In(data, UserData.Skip(androidPair ? 0 : 2).Concat(new[] { "Logs/old.log", "Locales/i18n.en-US.txt" }))
            .Concat(new[] { Path.Combine(Root, "D/BrilalixGameManager/gm.txt") }.Where(_ => gameManagerFolder)), f => Assert.True(File.Exists(f), f));
        Assert.False(File.Exists(Path.Combine(data, "stale.txt")));
        // A successful upgrade leaves no moved-aside folders.
        Assert.All(new[] { inst + "/ProgramFiles", data, gm }, d => Assert.False(Directory.Exists(d + ".old")));
    }

    [Fact]
    public void UpgradeFailingInDeployPutsRegistryAndFoldersBack()
    {
        InstallerProperties p = Upgrade();
        // Removing Out/ProgramData during the install makes the deploy step fail. The screen then
        // reports -2 and the restored version.
        string end = Install(p, () => Directory.Delete(Path.Combine(Out, "ProgramData"), true));
        Assert.Contains("Upgrade Failed\nYour previous version has been restored", end);
        Assert.EndsWith("Error Code:-2", end);
        AssertEarlierVersionInPlace(p);
    }

    [Fact]
    public void FailedRollbackOfAnUpgradeKeepsUserDataInTempAndMarksTheCode()
    {
        InstallerProperties p = Upgrade();
        // An OEM with no window of its own to notify: RollBackUpgrade throws at its end.
        Oem.Instance.OEM = "other";
        Oem.Instance.IsNotifyChangesToParentWindow = true;
        string end = Install(p, () => Directory.Delete(Path.Combine(Out, "ProgramData"), true));
        Assert.Contains("Unable to roll back the upgrade", end);
        // The deploy code with bit 0x10000 set, negated: -(2 | 65536) = -65538.
        Assert.EndsWith("Error Code:" + -(2 | 0x10000), end);
        // When the rollback fails, user data stays in TempDir under the backup names, while the
        // registry and folders are gone.
        Assert.All(In(TempDir, TempBackups), f => Assert.True(File.Exists(f), f));
        Assert.Null(Reg("Version"));
        Assert.False(Directory.Exists(p.DataDir) || Directory.Exists(PF));
    }

    // The driver's wizard installs as Program lays it out: InstallDir is the payload beside the installer.
    [Fact]
    public void FreshInstallFailingInDeployRemovesWhatItDeployedKeepsThePayloadAndFinishExitsWithTheCode()
    {
        // A log rotator service already exists with an old path and the true flag the recover test
        // uses for a service marked for deletion. The deploy then fails with -8.
        Service(Strings.BstLogRotatorServiceName, "/old/HD-LogRotatorService.exe", true);
        // A local receiver for the stats the installer sends; its events land in Events, and it is
        // killed in the finally block.
        var cloud = Cloud(null, out string url);
        try
        {
            (int code, string output) = Drive("IsSendInstallationStats=true", "ChannelsUrl=" + url);
            Assert.Contains("Installation Failed", output);
            Assert.Contains(Log + "\nError Code:-8", output);
            // The exit code is the error code's low byte: -8 & 0xFF = 248.
            Assert.Equal(-8 & 0xFF, code);
            Assert.Contains("\"install_type\":\"FRESH_INSTALL\",\"status\":\"FAILED\",\"error_code\":\"-8\"", File.ReadAllText(Events));
        }
        finally
        {
            cloud.Kill();
        }
        Assert.Null(Reg("Version"));
        Assert.All(AllServices, s => Assert.Null(Registry.LocalMachine.OpenSubKey(Services + s)));
        Assert.False(Directory.Exists(Path.Combine(Root, "Brilalix")));
        string[] Files(string dir) => Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(f => f).ToArray();
        // The payload must hold exactly the pristine file names. A silent install from it must
        // then still succeed.
        Assert.Equal(Files(Path.Combine(Pristine, "ProgramFiles")), Files(Payload));
        Assert.Equal(0, Run(Exe, "-s").code);
    }

    [Theory]
    [InlineData(-25)]
    [InlineData(-26)]
    [InlineData(-27)]
    [InlineData(-28)]
    public void FailedBackupStopsBeforeDeployingAndMovesBack(int code)
    {
        InstallerProperties p = Upgrade();
        // What stands in the way of each step: the registry backup's file, then each folder's .old place.
        string block = new[] { Path.Combine(TempDir, "SOFTWARE_BrilaLix_hyperDroid.regbak"), Root + "/PF.old", p.DataDir + ".old", p.PrevVersionGameManagerDir + ".old" }[-25 - code];
        // The registry backup target is a file, so a directory blocks it. The .old targets are
        // folders, so an empty file blocks each.
        if (code == -25) Directory.CreateDirectory(block); else File.WriteAllText(block, "");
        Assert.Contains("Error Code:" + code, Install(p));
        AssertEarlierVersionInPlace(p);
        // No Locales folder means deploy never started.
        Assert.False(Directory.Exists(Path.Combine(p.DataDir, "Locales")));
    }

    [Fact]
    public void RecoverModeUninstallsThePreviousVersionAndRefusesWhileAServiceIsMarkedForDeletion()
    {
        string installDir = Out.TrimEnd('/') + @"\ProgramFiles\";
        // Records the current version and registers the Android service. It is called again below
        // because the refused run removed both.
        void Installed()
        {
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(Strings.RegBasePath))
            {
                k.SetValue("Version", Strings.ProductVersion);
                k.SetValue("InstallDir", installDir);
            }
            Service(Strings.AndroidServiceName, installDir + "HD-Service.exe", false);
        }
        Installed();
        Service(Strings.BstHDPlusDrvName, "/old/BrilaLixHDPlus.sys", true);
        // The HDPlus service marked for deletion makes recover mode refuse with -30, exit code -30
        // & 0xFF = 226. By then it has already uninstalled, as the next checks show.
        Assert.Equal(-30 & 0xFF, Run(Exe, "-s -r").code);
        Assert.Null(Reg("Version"));
        Assert.Null(Registry.LocalMachine.OpenSubKey(Services + Strings.AndroidServiceName));
        Registry.LocalMachine.DeleteSubKeyTree(Services + Strings.BstHDPlusDrvName);
        Installed();
        Assert.Equal(0, Run(Exe, "-s -r").code);
        string log = File.ReadAllText(Log);
        // Looks only at the last run's part of the log, after its final "-----" separator.
        Assert.Contains("HD-DeployTool_Uninstaller.exe -s returned 0", log.Substring(log.LastIndexOf("-----")));
        Assert.Equal(Strings.ProductVersion, Reg("Version"));
    }

    [Fact]
    public void FailedPreInstallChecksListEachReasonStoreTheMaskAndExit()
    {
        // Two checks fail: the .NET key's Install value is 0 and HD-GLCheck.exe is missing. Their
        // reasons appear one per line, in this order.
        using (RegistryKey k = Registry.LocalMachine.CreateSubKey(NetKey))
            k.SetValue("Install", 0);
        File.Delete(Path.Combine(Out, "ProgramFiles", "HD-GLCheck.exe"));
        (int code, string output) = Drive();
        Assert.Equal((int)InstallerCodes.PRE_INSTALL_CHECKS_FAILED, code);
        Assert.Contains(Locale.Strings.GetLocalizedString("DX_UNSUPPORTED") + "\n" + Locale.Strings.GetLocalizedString("DOTNET2_SP2REQUIRED") + "\n", output);
        // The failure mask is stored as Compatible in Mono's current-user registry store under
        // home.
        Assert.Matches("name=\"Compatible\"\\s+type=\"int\">288<", File.ReadAllText(Path.Combine(Root, "home/.mono/registry/CurrentUser/software/brilalix/hyperdroid/values.xml")));
    }

    [Fact]
    public void AnExceptionInTheInstallEndsOnTheFailureScreen()
    {
        // .NET 4's key without its Install value: the pre-install checks throw in the worker.
        using (RegistryKey k = Registry.LocalMachine.CreateSubKey(NetKey))
            k.DeleteValue("Install");
        string end = Install(Wizard.Props(Root));
        Assert.Contains("Installation Failed", end);
        Assert.EndsWith("Error Code:-1", end);
        Assert.Contains("The installation threw System.NullReferenceException", File.ReadAllText(Log));
    }

    [Fact]
    public void StatsReachTheCloudAndTheGameManagerGetsItsWelcomePage()
    {
        var cloud = Cloud("http://welcome.example/page", out string url);
        try
        {
            (int code, string output) = Drive("IsSendInstallationStats=true", "IsOemWithGameManagerData=true", "ChannelsUrl=" + url);
            Assert.Contains("Installation completed", output);
            // With game manager data on, a successful run exits with 2, not 0.
            Assert.Equal(2, code);
            string events = File.ReadAllText(Events);
            // Both the start and the completion of the fresh install, and a TI_INSTALL completion,
            // are sent with error_code 0.
            Assert.All(new[] { "FRESH_INSTALL\",\"status\":\"STARTED", "FRESH_INSTALL\",\"status\":\"COMPLETED", "TI_INSTALL\",\"status\":\"COMPLETED" },
                e => Assert.Contains("\"install_type\":\"" + e + "\",\"error_code\":\"0\"", events));
        }
        finally
        {
            cloud.Kill();
        }
        using (RegistryKey k = Registry.LocalMachine.OpenSubKey(Strings.GMConfigPath))
            Assert.Equal("http://welcome.example/page?lang=" + CultureInfo.CurrentCulture.Name, k.GetValue("welcomePageUrl"));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void FreshInstallRestoresUserDataKeptInTempWhenTheOemAsks(bool restore)
    {
        Oem.Instance.IsRestoreAndSaveAndroidData = restore;
        Write(In(TempDir, TempBackups));
        InstallerProperties p = Wizard.Props(Root);
        Assert.Contains("Installation completed", Install(p));
        // When restore is on, each backup moves from TempDir into the data folder. When off, it
        // stays in TempDir and the data folder gets none.
        Assert.All(In(p.DataDir, UserData), f => Assert.Equal(restore, File.Exists(f)));
        Assert.All(In(TempDir, TempBackups), f => Assert.NotEqual(restore, File.Exists(f)));
    }
}
