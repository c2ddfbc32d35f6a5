/*
 * Performs the actual install by placing the shipped ProgramFiles and ProgramData trees in the
 * install and data directories. It then rebuilds the product registry and its symlink, stops other
 * running instances and installs services. After that it restores backed-up user data, creates
 * shortcuts, reserves HTTP ports, sets folder permissions and, per OEM settings, writes a Control
 * Panel uninstall entry. StartDeployment runs these steps strictly in order and reports progress
 * through the shared BackgroundWorker. It stops at the first hard failure with a negative code, or
 * with the services' own nonzero code. On an upgrade the backup folders are deleted last, only
 * after every earlier step has succeeded.
 */
using BrilaLix.hyperDroid.Common;
using BrilaLix.hyperDroid.InstallerUtils;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace BrilaLix.hyperDroid.Installer
{
    class DeployProduct
    {
        private InstallerProperties installerProperties;
        private BackgroundWorker bwInstallProduct;
        /// <summary>
        /// Created inside StartDeployment and reused for the Apk handler and autorun entries, so
        /// those calls must come after CreateRegistry.
        /// </summary>
        private CreateBrilalixRegistry createBrilalixRegistry;

        public DeployProduct(BackgroundWorker bwInstallProduct, InstallerProperties installerProperties)
        {
            this.bwInstallProduct = bwInstallProduct;
            this.installerProperties = installerProperties;
        }

        // start the brilalix deployment process
        public int StartDeployment()
        {
            // Only a fresh install force-quits the product here. On an upgrade the step is
            // skipped; CreateProductBackUp also force-quits the product before taking its backup.
            if(!installerProperties.IsUpgradeScenario)
            {
                InstallerUtils.InstallerUtils.QuitBrilalixHard();
            }

            // Add Resources for RIL to support messaging.
            if (Oem.Instance.IsAddMessagingSupport)
            {
                InstallerUtils.InstallerUtils.AddMessagingSupport();
            }

            // first copy all the files and folders that are required for a fresh install
            bwInstallProduct.ReportProgress(35, InstallerStages.COPY_BRILALIX_FILES_FOLDERS.ToString());
            if (!CopyBrilalixFilesAndData())
            {
                // Returns -2 when the source trees are missing or could not be placed, before
                // anything is written to the registry.
                return -2;
            }

            // create registries for brilalix
            bwInstallProduct.ReportProgress(50, InstallerStages.CREATE_BRILALIX_REGISTRY.ToString());
            // Delete any symlink created before it that point to old registry +  delete old registry if present
            InstallerUtils.InstallerUtils.DeleteRegistrySymlinkIfPresent();
            // Old symlinks and the old registry are removed first, so CreateRegistry starts
            // without leftover keys. A registry failure returns -3 and a symlink failure -4.
            InstallerUtils.InstallerUtils.DeleteBrilalixRegistry();
            createBrilalixRegistry = new CreateBrilalixRegistry(installerProperties);
            if (!createBrilalixRegistry.CreateRegistry(installerProperties))
            {
                return -3;
            }
            Logger.Info("Creating Symlink for registries");
            if (!CreateSymlink.SymlinkCreator())
            {
                return -4;
            }
            Logger.Info("Successfully Created Symlink");
            // Add registry keys for Apk Handler open with verb.
            createBrilalixRegistry.SetApkHandlerOpenWithRegistry();

            if (Oem.Instance.IsOemWithGameManagerData)
            {
                createBrilalixRegistry.SetAutorunReg();
            }
            Logger.Info("calling the HD-quitmultiinstance process to stop other instances if running");
            // Runs HD-QuitMultiInstance.exe from the install directory, which holds the exe only
            // after the file copy above. Its failure is only logged.
            QuitOtherBrilalixInstance(installerProperties.InstallDir);
            bwInstallProduct.ReportProgress(55, InstallerStages.CREATE_BRILALIX_SERVICES.ToString());
            BrilalixServices brilalixServices = new BrilalixServices(installerProperties);
            // A nonzero result from InstallServices is passed straight through as this method's
            // exit code, so those codes share the range of the codes returned here.
            int returnValue = brilalixServices.InstallServices();
            if (returnValue != 0)
            {
                Logger.Info("Install Service method failed, returning with error code {0}", returnValue);
                return returnValue;
            }

            // restore backup data in case of upgrade or systray
            bwInstallProduct.ReportProgress(65, InstallerStages.RESTORE_BRILALIX_BACKUP.ToString());
            BSData bsData = new BSData();
            // On an upgrade, gadget data, old logs and gamemanager data are restored only after
            // the android user data restore succeeds, and their own results are not checked. If
            // the android restore fails, the OEM setting decides between aborting with -29 and
            // carrying on.
            if (installerProperties.IsUpgradeScenario)
            {
                Logger.Info("Restoring data in upgrade process");
                if (bsData.RestoreAndroidUserDataDuringUpgrade(installerProperties))
                {
                    Logger.Info("restore of android user data is successful, now start restoring gadget user data");
                    bsData.RestoreGadgetUserDataDuringUpgrade(installerProperties.BackupDataDir, installerProperties.DataDir);
                    bsData.RestoreOldLogsDuringUpgrade(installerProperties.BackupDataDir, installerProperties.DataDir, installerProperties);
                    if (Oem.Instance.IsOemWithGameManagerData)
                    {
                        // When no separate gamemanager backup is set, the gamemanager folder is
                        // looked for inside the backed-up data directory instead (BackupDataDir
                        // combined with the gamemanager folder name). It is restored only if that
                        // folder exists.
                        if (!string.IsNullOrEmpty(installerProperties.BackupGameManagerDir))
                        {
                            Logger.Info("Restoring gamemanagerData from {0} to {1}", installerProperties.BackupGameManagerDir, installerProperties.GameManagerDir);
                            bsData.RestoreGameManagerDataDuringUpgrade(installerProperties.BackupGameManagerDir, installerProperties.GameManagerDir);
                        }
                        else
                        {
                            string sCurrentGameManagerDir = Path.Combine(installerProperties.BackupDataDir, Strings.BrilalixGameManagerFolderName);
                            if (Directory.Exists(sCurrentGameManagerDir))
                            {
                                Logger.Info("Restoring gamemanagerData from {0} to {1}", sCurrentGameManagerDir, installerProperties.GameManagerDir);
                                bsData.RestoreGameManagerDataDuringUpgrade(sCurrentGameManagerDir, installerProperties.GameManagerDir);

                            }
                        }
                    }
                }
                else
                {
                    if (Oem.Instance.IsRestoreDataFailureUpgradeFailure)
                    {
                        Logger.Error("Restoring android data failed, rolling back");
                        return -29;
                    }
                    Logger.Info("Igoring restorebackup data error");
                }
            }
            else if (Oem.Instance.IsRestoreAndSaveAndroidData)
            {
                // if user or uninstaller has specifically restored user data from temp, we need to restore it
                Logger.Info("Trying to restore BS data from temp backup");
                // Non-upgrade OEMs that save android data restore it from a temp backup, with
                // gadget data following only on success. A failure aborts with -29 only when the
                // OEM failure setting is on.
                if (bsData.RestoreAndroidUserData(installerProperties))
                {
                    bsData.RestoreGadgetUserData(installerProperties.DataDir);
                }
                else if (Oem.Instance.IsRestoreDataFailureUpgradeFailure)
                {
                    Logger.Error("Restoring android data failed, rolling back");
                    return -29;
                }
            }
            else
            {
                Logger.Info("Not an upgrade and no need to check for back up data in temp");
            }
            // create shortcuts
            bwInstallProduct.ReportProgress(90, InstallerStages.CREATE_SHORTCUTS.ToString());
            CreateBrilalixResources createShortcuts = new CreateBrilalixResources();
            // Shortcut creation returns nothing, so it cannot stop the deployment.
            createShortcuts.CreateResources(installerProperties.InstallDir, installerProperties.DataDir);

            Logger.Info("Registering ports");
            // register the static ports required by brilalix
            if (!Utils.ReserveHTTPPorts())
            {
                // Returns -14 when the static HTTP ports cannot be reserved.
                return -14;
            }
            Logger.Info("Successfully registered ports");

            // Give write permissions to the setup directory for everyone
            string productProgramDataDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // The setup folder under the common application data folder is created if absent and
            // opened to everyone, as is the data directory. The install directory gets the
            // all-users permission instead.
            string setupDir = Path.Combine(productProgramDataDir, @"BrilaLixSetup");
            Logger.Info("the path of setupDir is {0}", setupDir);
            if (!Directory.Exists(setupDir))
            {
                Logger.Info("Setup directory does not exists creating it");
                Directory.CreateDirectory(setupDir);
            }
            Logger.Info("Setting directory permission for: {0}", setupDir);
            InstallerUtils.InstallerUtils.ModifyDirectoryPermissionsForEveryone(setupDir);
            // giving permission to {dataDir}
            Logger.Info("Setting directory permission for: {0}", installerProperties.DataDir);
            InstallerUtils.InstallerUtils.ModifyDirectoryPermissionsForEveryone(installerProperties.DataDir);
            Logger.Info("Setting AllUsers directory permission for: {0}", installerProperties.InstallDir);
            InstallerUtils.InstallerUtils.ModifyDirectoryPermissionsForAllUsers(installerProperties.InstallDir);

            // Registering control panel related data and reg entries 
            // (programs and features) for OEMs that need it
            if (Oem.Instance.IsCreateControlPanelUninstallEntry)
            {
                // delete if already exists just in case control panel
                Logger.Info("Deleting control panel registry just in case it still exists");
                // Any existing Control Panel and MSI uninstall entries are deleted first, so the
                // new entry does not sit beside a stale one. Failure to create it returns -21.
                InstallerUtils.InstallerUtils.DeleteControlPanelRegistry();
                InstallerUtils.InstallerUtils.DeleteMSIEntryInRegistryIfExists();
                if (!InstallerUtils.InstallerUtils.CreateControlPanelRegistry())
                {
                    return -21;
                }
            }
            else
            {
                Logger.Info("Not creating ControlPanel Registry");
            }

            // if upgrade delete back up folders in different location also as per OEM key                               
            if (installerProperties.IsUpgradeScenario)
            {
                Logger.Info("deleting backup directories");
                // Backups are deleted only here, after every step that can fail has succeeded, so
                // a failure above still leaves them in place for a rollback.
                InstallerUtils.InstallerUtils.DeleteBackUpPostUpgrade(installerProperties.BackupInstallDir, installerProperties.BackupDataDir, installerProperties.BackupGameManagerDir);
            }
            Logger.Info("returning succss exit code");
            return 0;
        }

        /// <summary>
        /// Starts the exe by full path and blocks until it exits. Any exception, such as a missing
        /// exe, is logged and swallowed, so the deployment continues.
        /// </summary>
        private void QuitOtherBrilalixInstance(string path)
        {
            try
            {
                Logger.Info("QuitQtherBrilalixInstance Start");
                Logger.Info("exe is copied to path {0}", path);
                string exeName = Path.Combine(path, "HD-QuitMultiInstance.exe");
                using (Process proc = new Process())
                {
                    proc.StartInfo.FileName = exeName;
                    proc.Start();
                    proc.WaitForExit();
                }
                Logger.Info("QuitQtherBrilalixInstance end");
            }
            catch (Exception ex)
            {
                Logger.Error("Got exception when running quitmultiinstance exe err:{0}", ex.ToString());
            }
        }

        private void CreateUserFilesFolder(string folder)
        {
            string userFilesFolder = Path.Combine(folder, "UserFiles");
            if (!Directory.Exists(userFilesFolder))
            {
                Directory.CreateDirectory(userFilesFolder);
            }
        }

        private int SetupHDPlusDriverFiles()
        {
            string sSrcDir = "";
            if (Utils.IsOs64Bit())
            {
                Logger.Info("64 bit system");
                sSrcDir = Path.Combine(installerProperties.InstallDir, "amd64");
            }
            else
            {
                Logger.Info("32 bit system");
                sSrcDir = Path.Combine(installerProperties.InstallDir, "x86");
            }

            DirectoryInfo di = new DirectoryInfo(sSrcDir);
            foreach (FileInfo file in di.GetFiles())
            {
                Logger.Info(file.FullName + "{0}", DateTime.Now);
                try
                {
                    // In some systems we get System.InvalidOperationException
                    // System.InvalidOperationException: An attempt was made to move
                    // a file to a different volume.
                    // at System.IO.FileSystemInfo.MoveTo(String destFileName)
                    file.MoveTo(Path.Combine(installerProperties.InstallDir, file.Name));
                }
                catch (Exception e)
                {
                    Logger.Info("Error in move: Copying instead..");
                    try
                    {
                        file.CopyTo(Path.Combine(installerProperties.InstallDir, file.Name), true);
                    }
                    catch (Exception e1)
                    {
                        Logger.Info("Exception in file copy: {0}", e1.ToString());
                        return -32;
                    }

                }
            }
            try
            {
                Directory.Delete(Path.Combine(installerProperties.InstallDir, "x86"), true);
                Directory.Delete(Path.Combine(installerProperties.InstallDir, "amd64"), true);
            }
            catch (Exception e)
            {
                Logger.Info("Error in delete: Ignoring");
            }

            return 0;
        }

        private bool CopyBrilalixFilesAndData()
        {
            try
            {
                Logger.Info("Assigning BrilaLix Environment");
                // The source trees are the ProgramFiles and ProgramData folders beside the
                // installer. BaseDirectory normally ends with a separator, so GetDirectoryName
                // yields the installer folder itself.
                string sSourceDir = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory);
                string filesPath = Path.Combine(sSourceDir, "ProgramFiles");
                string dataPath = Path.Combine(sSourceDir, "ProgramData");
                Logger.Info("the value of filespath is -->{0} and dataPath is -->{1}", filesPath, dataPath);

                if (Oem.Instance.IsLookForPartnerFile)
                {
                    // This relative path resolves against the current working directory, not the
                    // installer folder, and the file content is only logged.
                    string partnerFile = @"TGP.txt";
                    if (File.Exists(partnerFile))
                    {
                        Logger.Info("TGP file Content: {0}", File.ReadAllText(partnerFile));
                    }
                    else
                    {
                        Logger.Info("Could not find the file: {0}\\{1}", Directory.GetCurrentDirectory(), partnerFile);
                    }
                }
                // make sure source to install up from exists
                if (!Directory.Exists(filesPath) || !Directory.Exists(dataPath))
                {
                    Logger.Error("ProgramFiles or ProgramData folder does not exist in along with installer");
                    return false;
                }
                // first copy the program files
                if (!CopyBrilalixFolder(filesPath, installerProperties.InstallDir))
                {
                    // Program files are placed before data, and either failure returns false,
                    // which StartDeployment turns into -2. Any exception in these steps is also
                    // caught and returned as false.
                    return false;
                }
                // copy in the programData dir
                if (!CopyBrilalixFolder(dataPath, installerProperties.DataDir))
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Error Occured, Err: {0}", ex.ToString()));
                return false;
            }
        }


        /// <summary>
        /// Copies brilalix folders to specified installation dirs
        /// </summary>
        public bool CopyBrilalixFolder(string srcDir, string dstDir)
        {
            // Trailing backslashes are trimmed so that C:\X\ and C:\X compare equal. The
            // comparison is case-sensitive, so paths differing only in case count as different.
            string src = srcDir.TrimEnd('\\');
            string dst = dstDir.TrimEnd('\\');
            if (string.Compare(src, dst) != 0)
            {
                // When the roots match (C:\ for both), the folder is moved and the move result is
                // returned directly. When they differ, for example D:\ to C:\, the folder is
                // copied recursively and true is returned afterwards. The root comparison ignores
                // case.
                Logger.Info("the srcDir {0} and dstDir {1} have different path", srcDir, dstDir);
                // compare whether the source file repositary and target file repositary 
                // root driver is same or not
                if (string.Compare(Directory.GetDirectoryRoot(srcDir), Directory.GetDirectoryRoot(dstDir), true) == 0)
                {
                    // same repository, we can directly move it now instead of copying it. 
                    // we will move this folder and all its subfolders
                    Logger.Info("Moving srcDir {0} to dstDir {1}", srcDir, dstDir);
                    return InstallerUtils.InstallerUtils.MoveDirectory(srcDir, dstDir);
                }
                else
                {
                    // different root drive have to copy
                    Logger.Info("The srcDir {0} and dstDir {1} have separate root Dirs copying instead of moving", srcDir, dstDir);
                    Utils.CopyRecursive(srcDir, dstDir);
                }
            }
            else
            {
                // Identical source and destination means the files are already in place, so true
                // is returned.
                Logger.Info("the srcDir {0} and dstDir {1} are exactly same path not doing anything", srcDir, dstDir);
            }
            return true;
        }
    }
}
