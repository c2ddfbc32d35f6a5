/*
 * Preserves the previous installation before an upgrade. It reports progress, force-quits the
 * product and backs up the CA code selector and the registry. It then saves the install, data and,
 * for OEMs with gamemanager data, gamemanager folders to their backup locations.
 * CreateProductBackUp drives the sequence and returns 0, or a distinct negative code naming the
 * step that failed. A registry failure returns at once, while a folder failure first calls
 * RollBackCreateBackUp to move already-saved folders back. The BackgroundWorker and
 * InstallerProperties come from the caller and are only read here.
 */
using BrilaLix.hyperDroid.Common;
using BrilaLix.hyperDroid.InstallerUtils;
using System.ComponentModel;
using System.IO;

namespace BrilaLix.hyperDroid.Installer
{
    class CreateBackup
    {
        /// <summary>
        /// Worker supplied by the caller and used only for ReportProgress, so it must have progress
        /// reporting enabled or ReportProgress throws.
        /// </summary>
        private BackgroundWorker bwInstallProduct;
        private InstallerProperties installerProperties;

        public CreateBackup(BackgroundWorker bwInstallProduct, InstallerProperties installerProperties)
        {
            this.bwInstallProduct = bwInstallProduct;
            this.installerProperties = installerProperties;            
        }

        /// <summary>
        /// Returns false on the first registry backup that fails. The old gamemanager key is backed
        /// up only when the OEM keeps gamemanager data and a previous-version gamemanager directory
        /// is set.
        /// </summary>
        private bool CreateRegFileBackup()
        {
            Logger.Info("CreateRegFileBackup start");
            // back up the registry
            if (!InstallerUtils.InstallerUtils.BackUpRegFile(Strings.RegBasePath))
            {
                Logger.Error("RegistryBackup step failed");
                return false;
            }
            // if upgrade backup old gamemanager registry files
            if (Oem.Instance.IsOemWithGameManagerData && !string.IsNullOrEmpty(installerProperties.PrevVersionGameManagerDir))
            {
                Logger.Info("backing up gamemanager old registry files");
                if (!InstallerUtils.InstallerUtils.BackUpRegFile(Strings.GMOldBasePath))
                {
                    Logger.Error("Registry gamemanager back up failed");
                    return false;
                }
            }
            Logger.Info("CreateRegFileBackup end");
            return true;
        }

        // start the process that backs up the previous installation
        public int CreateProductBackUp()
        {
            Logger.Info("CreateProductBackUpAndUninstall start");
            // Stage 20 is reported before the product is quit, so the caller sees the backup stage
            // even if quitting takes time.
            bwInstallProduct.ReportProgress(20, InstallerStages.CREATE_BACKUP.ToString());

            // now quit the product
            InstallerUtils.InstallerUtils.QuitBrilalixHard();

            BSData bsData = new BSData();
            // always try to back up CA code selector
            bsData.BackUpCaCodePCodeNCaSelector();
           
            if(!CreateRegFileBackup())
            {
                // A registry failure returns -25 without a rollback, because no folder backup has
                // been attempted yet.
                return -25;
            }

            // backup any existing ProgramFiles folder present in InstallDir to backup location
            if (!bsData.BackUpPreviousFoldersDuringUpgrade(installerProperties.InstallDir, installerProperties.BackupInstallDir))
            {
                // back up failed try a rollback of the upgrade
                RollBackCreateBackUp();
                // Codes -26, -27 and -28 identify which folder step failed. Each is returned only
                // after the rollback attempt, and the registry backup taken earlier is left as is.
                return -26;
            }

            // backup the ProgramData folder to backup location
            if (!bsData.BackUpPreviousFoldersDuringUpgrade(installerProperties.DataDir, installerProperties.BackupDataDir))
            {
                // back up failed try a rollback of the upgrade
                RollBackCreateBackUp();
                return -27;
            }

            // if upgrade backup old gamemanagder data as well
            if(Oem.Instance.IsOemWithGameManagerData && !string.IsNullOrEmpty(installerProperties.BackupGameManagerDir))
            {
                Logger.Info("backing up previous gamemanagerDir");
                if (!bsData.BackUpPreviousFoldersDuringUpgrade(installerProperties.PrevVersionGameManagerDir, installerProperties.BackupGameManagerDir))
                {
                    // back up failed try a rollback of the upgrade
                    RollBackCreateBackUp();
                    return -28;
                }
            }
            
            Logger.Info("CreateProductBackUpAndUninstall end");
            return 0;
        }

        /// <summary>
        /// Undoes a partial folder backup. Each folder is moved back only when its backup exists
        /// and its original path is absent, so a folder that was never backed up, or whose origin
        /// is still in place, is left untouched. The data directory goes back before the install
        /// directory, and gamemanager last.
        /// </summary>
        private void RollBackCreateBackUp()
        {
            Logger.Info("RollBackCreateBackUp start");
            bwInstallProduct.ReportProgress(15, InstallerStages.ROLLBACK_CREATE_BACKUP_FAILED.ToString());
            if (Directory.Exists(installerProperties.BackupDataDir) && !Directory.Exists(installerProperties.DataDir))
            {
                // move back the data folder
                Logger.Info("Moving back backup data folder to origin");
                InstallerUtils.InstallerUtils.MoveBackUpFoldersToOrigin(installerProperties.BackupDataDir, installerProperties.DataDir);
            }
            if (Directory.Exists(installerProperties.BackupInstallDir) && !Directory.Exists(installerProperties.InstallDir))
            {
                // move back the install dir
                Logger.Info("Moving back install dir folder to origin");
                InstallerUtils.InstallerUtils.MoveBackUpFoldersToOrigin(installerProperties.BackupInstallDir, installerProperties.InstallDir);
            }
            // move back the gamemanager dir                        
            if (Oem.Instance.IsOemWithGameManagerData && Directory.Exists(installerProperties.BackupGameManagerDir) && !Directory.Exists(installerProperties.PrevVersionGameManagerDir))
            {
                Logger.Info("Moving back gamemanager folder to origin");
                InstallerUtils.InstallerUtils.MoveBackUpFoldersToOrigin(installerProperties.BackupGameManagerDir, installerProperties.PrevVersionGameManagerDir);
            }
            Logger.Info("RollBackCreateBackUp end");
        }
    }
}
