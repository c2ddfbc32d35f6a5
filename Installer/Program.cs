using BrilaLix.hyperDroid.Common;
using Microsoft.Win32;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace BrilaLix.hyperDroid.Installer
{
    static class Program
    {
        /// <summary>
        /// HD-DeployTool_KK_nt2_dt.exe [-s] [-r] [-l]: -s installs silently (no wizard), -r recovers an
        /// install of this same version, -l starts the player after a successful silent install.
        /// The worker ends the process with the install's result.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            string exePath = Assembly.GetEntryAssembly().Location.Replace('\\', Path.DirectorySeparatorChar);
            string exeDir = Path.GetDirectoryName(exePath);
            // Mono takes the folder of an exe started by a path with backslashes from its last '/';
            // the installer then runs in a domain based on its real folder, which the code reads
            // as the AppDomain's BaseDirectory.
            if (AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) != exeDir)
            {
                AppDomain domain = AppDomain.CreateDomain("Installer", null, new AppDomainSetup { ApplicationBase = exeDir + Path.DirectorySeparatorChar });
                return domain.ExecuteAssembly(exePath, args);
            }

            string commonAppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            InstallerProperties installerProperties = new InstallerProperties();
            installerProperties.InstallerExeName = Path.GetFileName(exePath);
            // The ProgramFiles folder beside the installer, written the Windows way.
            installerProperties.InstallDir = exeDir + @"\ProgramFiles\";
            installerProperties.LogFilePath = Path.Combine(InstallerUtils.InstallerUtils.TempDir, "BrilaLixInstaller.log");
            Logger.InitLog(installerProperties.LogFilePath);

            string installedVersion = Utils.GetProductRegistryValue("Version");
            // An installed version keeps its data folder (the wizard skips the folder page); the
            // game manager's sits beside it, as the folder page derives both from one root.
            string installedDataDir = Utils.GetUserDataDir();
            installerProperties.DataDir = string.IsNullOrEmpty(installedDataDir) ? Path.Combine(commonAppData, "Brilalix") : installedDataDir;
            installerProperties.GameManagerDir = Path.Combine(Path.GetDirectoryName(installerProperties.DataDir), "BrilalixGameManager");
            installerProperties.IsUpgradeScenario = !string.IsNullOrEmpty(installedVersion) && installedVersion != Strings.ProductVersion;
            installerProperties.IsRecoverMode = args.Contains("-r");
            installerProperties.IsLaunchAppPlayerOnInstallation = args.Contains("-l");
            using (RegistryKey gameManager = Registry.LocalMachine.OpenSubKey(Strings.GMOldBasePath))
            {
                installerProperties.PrevVersionGameManagerDir = gameManager == null ? null : Convert.ToString(gameManager.GetValue("InstallDir"));
            }
            if (args.Contains("-s"))
            {
                Oem.Instance.IsShowUIDuringInstallationUninstallation = false;
            }
            Logger.Info("Installing {0} over {1}: upgrade {2}, recover {3}, InstallDir {4}, DataDir {5}", Strings.ProductVersion,
                installedVersion, installerProperties.IsUpgradeScenario, installerProperties.IsRecoverMode,
                installerProperties.InstallDir, installerProperties.DataDir);

            bool createdNew;
            InstallerUi.sInstallerLock = new Mutex(true, "BrilaLixInstallerLock", out createdNew);
            if (!createdNew)
            {
                Logger.Error("Another installer is running");
                return -1;
            }
            Directory.SetCurrentDirectory(exeDir);
            Application.EnableVisualStyles();
            new InstallerUi(installerProperties);
            Application.Run();
            return 0;
        }
    }
}
