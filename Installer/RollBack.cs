/*
 * Undoes a failed installation. RollBackFreshInstall removes what a fresh install created by
 * quitting the product, uninstalling its services and deleting its folders and registries.
 * RollBackUpgrade restores the previous version from the pre-upgrade backups: the registry first,
 * then the data, install and gamemanager folders. It can also tell an OEM parent window that the
 * upgrade failed. Both methods report stages through the caller's BackgroundWorker and return
 * false on the first failure or on any caught exception.
 */
using BrilaLix.hyperDroid.Common;
using BrilaLix.hyperDroid.InstallerUtils;
using System;
using System.ComponentModel;
using System.IO;

namespace BrilaLix.hyperDroid.Installer
{
    class RollBack
    {
        private BackgroundWorker bwInstallProduct;
        private InstallerProperties installerProperties;

        public RollBack(BackgroundWorker bwInstallProduct, InstallerProperties installerProperties)
        {
            this.bwInstallProduct = bwInstallProduct;
            this.installerProperties = installerProperties;
        }
       
        // roll back a fresh install
        internal bool RollBackFreshInstall()
        {
            Logger.Info("Inside RollBackFreshInstall");
            bwInstallProduct.ReportProgress(50, InstallerStages.CREATE_BRILALIX_REGISTRY.ToString());            


            // For OEMs that need a tag.txt beside the installer, a missing file returns false
            // before anything is quit or deleted.
            if(Oem.Instance.IsTagTextFilePresentForOem)
            {
                string installerDir = AppDomain.CurrentDomain.BaseDirectory;
                Logger.Info("the tag File  directory is " + installerDir);
                string tagFile = Path.Combine(installerDir, "tag.txt");
                if (!File.Exists(tagFile))
                {
                    Logger.Info("Unable to find the tag file so RollBack will not work.");
                    return false;
                }                
            }
            
            // now quit brilalix player
            InstallerUtils.InstallerUtils.QuitBrilalixHard();
            // delete services that were created for brilalix
            BrilalixServices brilalixServices = new BrilalixServices(installerProperties);
            // The result of service removal is not checked. Only an exception from the folder and
            // registry deletion that follows makes this rollback return false.
            brilalixServices.UninstallBrilalixServices();
            bwInstallProduct.ReportProgress(25, InstallerStages.ROLLBACK_DELETE_FILES_FOLDERS.ToString());
            try
            {
                InstallerUtils.InstallerUtils.DeleteBrilaLixFoldersAndRegistries(installerProperties.InstallDir, installerProperties.DataDir, installerProperties.GameManagerDir);
                Logger.Info("Done RollBackFreshInstall");
            }
            catch (Exception ex)
            {
                Logger.Info("Ignoring error in deleting registries and brilalix folders ex :{0}", ex.ToString());
                return false;
            }

            return true;
        }

        // do the rollback to the corresponding version
        internal bool RollBackUpgrade()
        {
            try
            {               
                Logger.Info("Inside RollBackUpgrade");
                bwInstallProduct.ReportProgress(50, InstallerStages.CREATE_BRILALIX_REGISTRY.ToString());

                // now restore all the folders that were backedup and the registry
                InstallerUtils.InstallerUtils.QuitBrilalixHard();
                // now clear the registry that is created, delete it first
                InstallerUtils.InstallerUtils.DeleteBrilalixRegistry();
                // The registry written by the failed install is deleted before the backup is
                // restored, and full access is granted on the restored key. A failed restore
                // returns false before any folder is moved.
                if (InstallerUtils.InstallerUtils.RestoreRegistry(Strings.RegBasePath))
                {
                    InstallerUtils.InstallerUtils.GrantAllAccessPermission(Strings.RegBasePath);

                }
                else
                {
                    Logger.Error("RestoreRegistry failed");
                   return false;
                }
                bwInstallProduct.ReportProgress(25, InstallerStages.ROLLBACK_DELETE_FILES_FOLDERS.ToString());

                // Failover Note: We want data to be moved first because it is larger. If install dir is not there, that indicate that
                // data might have been moved, but installer is not upgrading to a new version. Hence move install dir second.
                if (Directory.Exists(installerProperties.BackupDataDir))
                {
                    // now move back in the original place
                    if (!InstallerUtils.InstallerUtils.MoveBackUpFoldersToOrigin(installerProperties.BackupDataDir, installerProperties.DataDir))
                    {
                        Logger.Error("move operation failed");
                        return false;                        
                    }
                    // resetting permission on the data dir
                    if(InstallerUtils.InstallerUtils.SetFolderPermissions(installerProperties.DataDir))
                    {
                        Logger.Info("Operation Successful");
                    }
                }
                // A folder is moved back only if its backup exists. A missing backup is skipped
                // rather than treated as a failure, while a failed move returns false.
                if (Directory.Exists(installerProperties.BackupInstallDir))
                {
                    // now move back in the original place
                    if (!InstallerUtils.InstallerUtils.MoveBackUpFoldersToOrigin(installerProperties.BackupInstallDir, installerProperties.InstallDir))
                    {
                        Logger.Error("move operation failed");
                        return false;
                    }
                }
                // The gamemanager folder goes back to its previous-version location, not to
                // GameManagerDir. Its old registry key is restored after the move, and either
                // failure returns false.
                if(Oem.Instance.IsOemWithGameManagerData && Directory.Exists(installerProperties.BackupGameManagerDir))
                {
                    Logger.Info("rollback with gamemanager getting moved to previous location :{0}", installerProperties.PrevVersionGameManagerDir);
                    // move old gamemanager data from backp location to origianal location after the failed upgrade attempt
                    if (!InstallerUtils.InstallerUtils.MoveBackUpFoldersToOrigin(installerProperties.BackupGameManagerDir, installerProperties.PrevVersionGameManagerDir))
                    {
                        Logger.Error("move operation failed");
                        return false;
                    }
                    if (InstallerUtils.InstallerUtils.RestoreRegistry(Strings.GMOldBasePath))
                    {
                        InstallerUtils.InstallerUtils.GrantAllAccessPermission(Strings.GMOldBasePath);
                    }
                    else
                    {
                        Logger.Error("RestoreRegistry gamemanager failed");
                        return false;
                    }
                }
                if(Oem.Instance.IsNotifyChangesToParentWindow)
                {
                    // The two values passed are the current OEM's sOemWindowMapper entries at
                    // indexes 0 and 1.
                    InstallerUtils.InstallerUtils.NotifyUpgradeFailedToParentWindow(
                        InstallerUtils.InstallerUtils.sOemWindowMapper[Oem.Instance.OEM][0],
                        InstallerUtils.InstallerUtils.sOemWindowMapper[Oem.Instance.OEM][1]);
                }                
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Error Occured, Err : {0} ", ex.ToString()));
                return false;
            }
            return true;


        }
    }
}
