/*
 * Removes a previous installation, then decides whether the new install can proceed by checking
 * four driver and service registry entries for a pending deletion. CleanUpPreviousInstallation
 * returns -30 as soon as any of them is still marked for deletion, and 0 otherwise.
 */
using BrilaLix.hyperDroid.Common;
using BrilaLix.hyperDroid.InstallerUtils;
using Microsoft.Win32;
using System;
using System.IO;

namespace BrilaLix.hyperDroid.Installer
{
    class RecoverMode
    {
        public RecoverMode()
        {
        }

        public int CleanUpPreviousInstallation()
        {
            Logger.Info("CleanUpPreviousInstallation start");
            // Uninstall runs first so the checks below see the state it leaves behind. Its result
            // is not checked.
            InstallerUtils.InstallerUtils.UninstallPreviousVersion();
            // If a service is still marked for deletion the installer cannot proceed, otherwise it can continue with the new installation
            if (CheckIfServiceHasBeenMarkedForDeletion(Strings.BstHypervisorDrvName))
            {               
                return -30;
            }
            if (CheckIfServiceHasBeenMarkedForDeletion(Strings.BstHDPlusDrvName))
            {
                return -30;
            }
            if (CheckIfServiceHasBeenMarkedForDeletion(Strings.AndroidServiceName))
            {
                return -30;
            }            
            if (CheckIfServiceHasBeenMarkedForDeletion(Strings.BstLogRotatorServiceName))
            {
                return -30;
            }
            Logger.Info("CleanUpPreviousInstallation end");
            return 0;
        }
        /// <summary>
        /// CheckIfServiceHasBeenMarkedForDeletion 
        /// This function checks of the service with the given name is marked for deletion
        /// </summary> 
        /// <param name="serviceName">Service name to check for deletion flag</param>            
        /// <returns>boolean</returns>
        private bool CheckIfServiceHasBeenMarkedForDeletion(string serviceName)
        {
            try
            {
                Logger.Info("checking for marked for deletion flag in service {0}", serviceName);
                string serviceKey = @"system\CurrentControlSet\services";
                string productKey = Path.Combine(serviceKey, serviceName);
                // Opens HKLM system\CurrentControlSet\services plus the service name and reads
                // DeleteFlag. If the key is absent, rk is null and the read throws; if the value
                // is absent, the cast of null throws. Both cases land in the catch and yield
                // false. A DeleteFlag of 1 yields true, and any other integer yields false.
                using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(productKey))
                {
                    int value = (int)rk.GetValue("DeleteFlag");
                    if (value == 1)
                    {
                        Logger.Info("the  service {0} has been marked for deletion, returning", serviceName);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Info("Ignore Exception, trying to check DeleteFlag for service which tells if service is marked for deletion, will get exception if service cleanly deleted , ex:{0}", ex.ToString());
            }
            // we reach here when the service has been cleanly deleted or is not marked for deletion
            return false;
        }
    }
}
