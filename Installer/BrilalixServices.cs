/*
 * Registers the product's two kernel drivers and two own-process services with the service control
 * manager by running sc.exe once per row of sServices, and removes them the same way. A row holds
 * name, image file, type and start mode, so a new service needs only a new row. Images resolve
 * against InstallDir, which the properties must hold before InstallServices runs.
 */
using BrilaLix.hyperDroid.Common;
using System;
using System.IO;

namespace BrilaLix.hyperDroid.Installer
{
    /// <summary>
    /// Registers and removes the product's drivers and services with Windows' service control
    /// manager through sc.exe.
    /// </summary>
    class BrilalixServices
    {
        // Name, image in InstallDir, sc type, sc start mode.
        private static readonly string[][] sServices =
        {
            new[] { Strings.BstHypervisorDrvName, "BrilaLixHypervisor.sys", "kernel", "demand" },
            new[] { Strings.BstHDPlusDrvName, "BrilaLixHDPlus.sys", "kernel", "demand" },
            new[] { Strings.AndroidServiceName, "HD-Service.exe", "own", "demand" },
            new[] { Strings.BstLogRotatorServiceName, "HD-LogRotatorService.exe", "own", "auto" },
        };

        private InstallerProperties installerProperties;

        public BrilalixServices(InstallerProperties installerProperties)
        {
            this.installerProperties = installerProperties;
        }

        private static int RunSc(string args)
        {
            try
            {
                return Utils.RunCommand("sc.exe", args);
            }
            catch (Exception ex)
            {
                Logger.Error("sc {0} failed: {1}", args, ex.ToString());
                return -1;
            }
        }

        /// <summary>
        /// Creates each service afresh; returns 0, or -5 to -8 for the service that failed.
        /// </summary>
        public int InstallServices()
        {
            for (int i = 0; i < sServices.Length; i++)
            {
                string[] service = sServices[i];
                // Deleting first, with its result ignored, lets a reinstall over an existing
                // service succeed, since sc create fails for a name already in use.
                RunSc("delete " + service[0]);
                string binPath = Path.Combine(installerProperties.InstallDir, service[1]);
                if (RunSc(string.Format("create {0} binPath= \"{1}\" type= {2} start= {3} DisplayName= \"{0}\"",
                    service[0], binPath, service[2], service[3])) != 0)
                {
                    // The row index maps to the code: row 0 gives -5 and row 3 gives -8. Rows
                    // before the failing one stay registered.
                    return -5 - i;
                }
            }
            return 0;
        }

        public void UninstallBrilalixServices()
        {
            foreach (string[] service in sServices)
            {
                // Both results are ignored, so one missing service doesn't keep the rest from
                // being removed.
                RunSc("stop " + service[0]);
                RunSc("delete " + service[0]);
            }
        }
    }
}
