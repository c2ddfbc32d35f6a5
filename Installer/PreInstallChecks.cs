/*
 * Runs the installer's compatibility checks and folds their outcomes into one integer bitmask plus
 * a newline-separated, localized reason text. PerformPreInstallChecks calls each check in turn and
 * passes reason and the mask by ref, so every failed check appends its message and sets its bit.
 * The OS-version checks run only when the OS info could be read. The OS, disk and memory checks
 * catch their own exceptions, log them and count the check as passed. The final mask is written as
 * the Compatible value under Strings.RegBasePath in HKCU and returned; the DX and disk checks also
 * record results in the shared InstallerProperties.
 */
using System;
using System.IO;
using BrilaLix.hyperDroid.Common;
using BrilaLix.hyperDroid.InstallerUtils;
using Microsoft.Win32;

namespace BrilaLix.hyperDroid.Installer
{
    class PreInstallChecks
    {
        /// <summary>
        /// Names double as localization keys through ToString, and values give bit positions. Most
        /// checks set bit (value - 1): INSUFFICIENT_DISKSPACE = 4 sets bit 3, that is 8. The .NET
        /// checks set the bit at the value itself: DOTNET2_SP2REQUIRED = 8 sets bit 8, that is 256.
        /// SUCCESS = 0 matches an empty mask.
        /// </summary>
        public enum PreInstallCheckCode
        {
            SUCCESS, WINXP64_UNSUPPORTED, WINXPSP3_REQUIRED,
            WINVISTASP2_REQUIRED, INSUFFICIENT_DISKSPACE,
            INSUFFICIENT_PHYSICALMEMORY, DX_UNSUPPORTED,
            REGISTRY_EDITING_DISABLED, DOTNET2_SP2REQUIRED,
            DOTNET35_FULLREQUIRED, ANY_OTHER_EXCEPTION,
        };
        /// <summary>
        /// Shared with the caller. The DX check writes GL results into it, and the disk check reads
        /// DataDir, InstallDir and IsUpgradeScenario and writes AndroidDataSize.
        /// </summary>
        InstallerProperties installerProperties;
        public PreInstallChecks(InstallerProperties installerProperties)
        {
            this.installerProperties = installerProperties;
        }

        // return 0 for success
        // a non-zero error code if fails
        public int PerformPreInstallChecks(ref String reason)
        {
            Logger.Info("Starting PreInstall Checks");
            // Collects one bit per failed check. A 64-bit XP machine with under 1 GiB of RAM ends
            // with bits 0 and 4 set, 1 | 16 = 17. Reason is appended to, never cleared.
            int compatibiltyValue = 0;
            String osName = "";
            String servicePack = "";
            String osArch = "";

            Logger.Info("Checking for Supported OS...");
            // When the OS info can't be read, the three OS checks are skipped and count as passed.
            if (Utils.GetOSInfo(out osName, out servicePack, out osArch))
            {
                Logger.Info("OS info: Name: {0}, Service Pack: {1}, Arch: {2}", osName, servicePack, osArch);
                WinXP64UnSupportedCheck(ref reason, ref compatibiltyValue, osName, servicePack, osArch);
                WinXPSP3RequiredCheck(ref reason, ref compatibiltyValue, osName, servicePack, osArch);
                WinVistaSP2Required(ref reason, ref compatibiltyValue, osName, servicePack, osArch);
            }
            else
            {
                Logger.Error("failed in checking os info info, skipping winxp64, winxpsp3 and winvistasp2 check");
            }

            // The remaining checks run regardless of earlier failures, so reason can carry several
            // messages at once.
            CheckDiskSpace(ref reason, ref compatibiltyValue);
            CheckPhyiscalMemory(ref reason, ref compatibiltyValue);

            CheckDXSupported(ref reason, ref compatibiltyValue);
            CheckRegEditPermission(ref reason, ref compatibiltyValue);
            CheckDotNetRequiredSetup(ref reason, ref compatibiltyValue, Oem.Instance.IsDotnet3Point5Required);

            // The mask is stored before returning, including 0 on success. This write has no try,
            // so a registry failure here reaches the caller instead of being folded into the mask.
            RegistryKey rk = Registry.CurrentUser.CreateSubKey(
                    Strings.RegBasePath);
            rk.SetValue("Compatible", compatibiltyValue);
            rk.Close();
            Logger.Info("compatibility = {0}", compatibiltyValue);
            return compatibiltyValue;
        }
        #region CheckDxSupport
        /// <summary>
        /// Probes GL rendering using the libraries in the ProgramFiles folder beside the running
        /// installer. On failure GlMode becomes -1 and bit 5 (32) is set. On success GlMode becomes
        /// 1 and the mode, renderer, vendor and version are copied into installerProperties.
        /// </summary>
        void CheckDXSupported(ref String reason, ref int compatibiltyValue)
        {
            int glMode;
            string glVendor;
            string glVersion;
            string glRenderer;

            string currentAssemblyDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string glLibDirectory = Path.Combine(currentAssemblyDirectory, "ProgramFiles");

            if (!Utils.CheckSupportedGlRenderMode(out glMode, out glVendor, out glRenderer, out glVersion, glLibDirectory))
            {
                installerProperties.GlMode = -1;
                Logger.Error(String.Format("Error Occurred dx check failed"));
                reason = reason + Locale.Strings.GetLocalizedString(
                        PreInstallCheckCode.DX_UNSUPPORTED.ToString()) + "\n";
                SetBit(ref compatibiltyValue, (int)PreInstallCheckCode.DX_UNSUPPORTED - 1);
            }
            else
            {
                installerProperties.GlMode = 1;
                installerProperties.GlRenderMode = glMode;
                installerProperties.GlRenderer = glRenderer;
                installerProperties.GlVendor = glVendor;
                installerProperties.GlVersion = glVersion;
            }
        }
        #endregion
        #region CheckUMDLPermission
        /// <summary>
        /// Tests write access by creating or opening Strings.RegBasePath under HKLM. Any exception
        /// counts as failure and sets bit 6 (64); on success the key is left in place.
        /// </summary>
        void CheckRegEditPermission(ref String reason, ref int compatibiltyValue)
        {
            Logger.Info("Performing Registry Permissions check");
            try
            {
                RegistryKey rk = Registry.LocalMachine.CreateSubKey(Strings.RegBasePath);
                rk.Close();
            }
            catch (Exception e)
            {
                Logger.Error("Error Occurred, Err : {0}", e.ToString());
                reason = reason + Locale.Strings.GetLocalizedString(
                        PreInstallCheckCode.REGISTRY_EDITING_DISABLED.ToString()) + "\n";
                SetBit(ref compatibiltyValue, (int)PreInstallCheckCode.REGISTRY_EDITING_DISABLED - 1);
            }
        }
        #endregion

        #region Check particular configuration of OS for not being supported
        /// <summary>
        /// Shift binds tighter than |, so this is val | (1 &lt;&lt; position). Setting a bit that
        /// is already set leaves val unchanged, so two failures under the same code, as in
        /// CheckDiskSpace, still show as one bit.
        /// </summary>
        private static void SetBit(ref int val, int position)
        {
            val = val | 1 << position;
        }
        /// <summary>
        /// Applies only when osName equals XP, ignoring case. A 64-bit XP appends its message and
        /// sets bit 0 (1). Errors are logged and the check counts as passed.
        /// </summary>
        void WinXP64UnSupportedCheck(ref String reason, ref int compatibiltyValue,
                                        String osName, String servicePack, String osArch)
        {
            try
            {
                if (String.Compare(osName, "XP", true) == 0)
                {
                    Logger.Info("Checking for 64 bit...");
                    if (Utils.IsOs64Bit())
                    {
                        reason = reason + Locale.Strings.GetLocalizedString(
                                PreInstallCheckCode.WINXP64_UNSUPPORTED.ToString()) + "\n";
                        SetBit(ref compatibiltyValue, (int)PreInstallCheckCode.WINXP64_UNSUPPORTED - 1);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error("Failed to check Win XP 64 bit support for OS. err: " + e.ToString());
                Logger.Error("Ignoring win xp 64 bit check");
            }
        }
        void WinXPSP3RequiredCheck(ref String reason, ref int compatibiltyValue,
                                    String osName, String servicePack, String osArch)
        {
            try
            {
                if (String.Compare(osName, "XP", true) == 0)
                {
                    Logger.Info("Checking for service pack 3...");
                    // A service pack string that isn't a whole number makes Convert throw, and the
                    // catch turns that into a skipped check. For example, "2" fails and sets bit 1
                    // (2), while "3" passes.
                    int sp = Convert.ToInt32(servicePack);
                    if (sp < 3)
                    {
                        reason = reason + Locale.Strings.GetLocalizedString(
                                PreInstallCheckCode.WINXPSP3_REQUIRED.ToString()) + "\n";
                        SetBit(ref compatibiltyValue, (int)PreInstallCheckCode.WINXPSP3_REQUIRED - 1);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error("Failed to do winxpsp3check err: " + e.ToString());
                Logger.Error("Ignoring xp3 check");
            }
        }
        void WinVistaSP2Required(ref String reason, ref int compatibiltyValue,
                                    String osName, String servicePack, String osArc)
        {
            try
            {
                Logger.Info("Checking for windows vista sp2");
                // Same shape as the XP check but for VISTA. Service pack "1" sets bit 2 (4); a
                // non-numeric value is caught and the check skipped.
                if (String.Compare(osName, "VISTA", true) == 0)
                {
                    int sp = Convert.ToInt32(servicePack);
                    if (sp < 2)
                    {
                        reason = reason + Locale.Strings.GetLocalizedString(
                                PreInstallCheckCode.WINVISTASP2_REQUIRED.ToString()) + "\n";
                        SetBit(ref compatibiltyValue, (int)PreInstallCheckCode.WINVISTASP2_REQUIRED - 1);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error("Failed to check vista sp2 required check. err: " + e.ToString());
            }
        }
        #endregion

        #region Check disk size
        /// <summary>
        /// Recursively sums the lengths of every file under d, and an empty tree gives 0. Access
        /// errors from GetFiles or GetDirectories propagate; inside CheckDiskSpace they end the
        /// whole disk check.
        /// </summary>
        public static long DirSize(DirectoryInfo d)
        {
            long Size = 0;
            // Add file sizes.
            FileInfo[] fis = d.GetFiles();
            foreach (FileInfo fi in fis)
            {
                Size += fi.Length;
            }
            // Add subdirectory sizes.
            DirectoryInfo[] dis = d.GetDirectories();
            foreach (DirectoryInfo di in dis)
            {
                Size += DirSize(di);
            }
            return (Size);
        }

        /// <summary>
        /// Measures existing Android data under DataDir\Android. It prefers the sparsefs directory
        /// pair and falls back to the two .vdi files, and a pair counts only when both parts exist.
        /// The total is stored in installerProperties.AndroidDataSize.
        /// </summary>
        private long SpaceRequiredForBackUpData()
        {
            string dataPath = Path.Combine(installerProperties.DataDir, "Android");
            string androidData = Path.Combine(dataPath, "Data.sparsefs");
            string androidSdCard = Path.Combine(dataPath, "SDCard.sparsefs");
            string androidDataVdi = Path.Combine(dataPath, "Data.vdi");
            string androidSdCardVdi = Path.Combine(dataPath, "SDCard.vdi");
            long spaceOfBackUpData = 0;
            if (Directory.Exists(androidData) && Directory.Exists(androidSdCard))
            {
                spaceOfBackUpData += DirSize(new DirectoryInfo(androidSdCard));
                spaceOfBackUpData += DirSize(new DirectoryInfo(androidData));
            }
            else if (File.Exists(androidDataVdi) && File.Exists(androidSdCardVdi))
            {
                FileInfo fileInfo = new FileInfo(androidDataVdi);
                spaceOfBackUpData += fileInfo.Length;
                FileInfo fileInfoSD = new FileInfo(androidSdCardVdi);
                spaceOfBackUpData += fileInfoSD.Length;
            }
            installerProperties.AndroidDataSize = spaceOfBackUpData;
            return 0;
        }
        // the data probably in temp, check if the data is in temp, then return backData otherwise 0
        // if disk size is 0 then minumum required Space = 2GB will be taken
        private long SpaceRequiredForBackUpDataInTempIfPresent()
        {
            // Looks for backups in TEMP in the same two layouts and records their size in
            // AndroidDataSize whatever the drives are.
            string tempDir = Environment.GetEnvironmentVariable("TEMP");
            string androidData = Path.Combine(tempDir, "BST_Data.sparsefs_backup");
            string androidSdCard = Path.Combine(tempDir, "BST_SDCard.sparsefs_backup");
            string androidDataVdi = Path.Combine(tempDir, "Data.vdi_backup");
            string androidSdCardVdi = Path.Combine(tempDir, "SDCard.vdi_backup");
            string tempDirRoot = Directory.GetDirectoryRoot(tempDir);
            string dataDirRoot = Directory.GetDirectoryRoot(installerProperties.DataDir);
            long spaceOfBackUpData = 0;
            if (Directory.Exists(androidData) && Directory.Exists(androidSdCard))
            {
                spaceOfBackUpData += DirSize(new DirectoryInfo(androidSdCard));
                spaceOfBackUpData += DirSize(new DirectoryInfo(androidData));
            }
            else if (File.Exists(androidDataVdi) && File.Exists(androidSdCardVdi))
            {
                FileInfo fileInfo = new FileInfo(androidDataVdi);
                spaceOfBackUpData += fileInfo.Length;
                FileInfo fileInfoSD = new FileInfo(androidSdCardVdi);
                spaceOfBackUpData += fileInfoSD.Length;
            }
            installerProperties.AndroidDataSize = spaceOfBackUpData;
            long diskSpace = 0;
            // On different drives the backup size becomes the requirement; on the same drive the
            // log notes a move and 0 is returned. For example, 3 GiB of backups on C: with DataDir
            // on D: returns 3221225472, but with DataDir on C: it returns 0.
            if (!tempDirRoot.Equals(dataDirRoot, StringComparison.OrdinalIgnoreCase)) // its case insensitive
            {
                Logger.Info("The temp root dir {0} and dataDir root dir {1} are NOT same", tempDirRoot, dataDirRoot);
                diskSpace = spaceOfBackUpData;
            }
            else
            {
                Logger.Info("The temp root dir {0} and dataDir root dir {1} are same will use move operation", tempDirRoot, dataDirRoot);
            }
            Logger.Info("returning Size {0}", spaceOfBackUpData);
            return diskSpace;
        }
        /// <summary>
        /// Two checks share the INSUFFICIENT_DISKSPACE bit (bit 3, 8), but each adds its own
        /// message naming the amount and the drive. Any exception, including from DriveInfo or
        /// DirSize, skips whatever is left of both checks, which then count as passed.
        /// </summary>
        void CheckDiskSpace(ref String reason, ref int compatibiltyValue)
        {
            // check for diskspace in data dir
            try
            {
                Logger.Info("Checking for disk space...");
                DriveInfo dataRootInfo = new DriveInfo(installerProperties.DataDir);
                Int64 freeSpaceInDataRoot = dataRootInfo.AvailableFreeSpace;
                Int64 spaceRequired = 0;
                // if isUpgradeScenario
                if ( installerProperties.IsUpgradeScenario )
                {
                    spaceRequired = SpaceRequiredForBackUpData();
                    Logger.Info("the spaceRequired returned is {0}", spaceRequired);
                }
                else
                {
                    spaceRequired = SpaceRequiredForBackUpDataInTempIfPresent();
                    Logger.Info("the spaceRequired returned is {0}", spaceRequired);
                }
                // A zero result, from no backup or a same-drive move, falls back to 2 GiB.
                if (spaceRequired == 0)
                {
                    Logger.Info("setting default space required equal to 2 GB");
                    spaceRequired = 2147483648;
                }
                Logger.Info("the space required is {0}", spaceRequired);
                if (freeSpaceInDataRoot < spaceRequired)
                {
                    // calculate
                    int output = (int)(Math.Ceiling((double)spaceRequired / (1024 * 1024 * 1024)));
                    reason = reason + Locale.Strings.GetLocalizedString(
                            PreInstallCheckCode.INSUFFICIENT_DISKSPACE.ToString()) + " " + output + "GB in Drive "+ dataRootInfo.Name + "\n";
                    SetBit(ref compatibiltyValue, (int)PreInstallCheckCode.INSUFFICIENT_DISKSPACE - 1);
                }
                //check for 70 mb in install dir
                Logger.Info("Checking for disk space in install Dir {0}", installerProperties.InstallDir);
                // Checked on its own even when InstallDir shares a drive with DataDir, so the two
                // requirements are not added together.
                DriveInfo installRootDirInfo = new DriveInfo(installerProperties.InstallDir);
                freeSpaceInDataRoot = installRootDirInfo.AvailableFreeSpace;
                // install max consumes 70mb so the installer should check for 70 mb space
                spaceRequired = 73400320;
                if (freeSpaceInDataRoot < spaceRequired)
                {
                    int space = (int)(spaceRequired / (1024 * 1024));
                    Logger.Info("the install dir does not have space required");
                    reason = reason + Locale.Strings.GetLocalizedString(
                            PreInstallCheckCode.INSUFFICIENT_DISKSPACE.ToString())
                             + " " + space + "MB in Drive " + installRootDirInfo.Name + "\n";
                    SetBit(ref compatibiltyValue, (int)PreInstallCheckCode.INSUFFICIENT_DISKSPACE - 1);
                }
            }
            catch (Exception e)
            {
                Logger.Error("Failed to check disk space. err: " + e.ToString());
                Logger.Error("Ignoring disk space check");
            }
        }
        #endregion

        #region Check physical memory
        /// <summary>
        /// Reads total RAM through a WMI query on Win32_ComputerSystem and requires at least 1 GiB
        /// (1073741824 bytes); below that, bit 4 (16) is set. A result that isn't a number makes
        /// Int64.Parse throw, and the check is skipped.
        /// </summary>
        void CheckPhyiscalMemory(ref String reason, ref int compatibiltyValue)
        {
            try
            {
                Logger.Info("Checking for physical memory...");
                String physicalMemory = Device.Profile.GetSysInfo("Select TotalPhysicalMemory from Win32_ComputerSystem");
                Int64 physicalMemoryValue = Int64.Parse(physicalMemory);
                Int64 requiredPhysicalMemory = 1024 * 1024 * 1024;
                if (physicalMemoryValue < requiredPhysicalMemory)
                {
                    reason = reason + Locale.Strings.GetLocalizedString(
                            PreInstallCheckCode.INSUFFICIENT_PHYSICALMEMORY.ToString()) + "\n";
                    SetBit(ref compatibiltyValue, (int)PreInstallCheckCode.INSUFFICIENT_PHYSICALMEMORY - 1);
                }
            }
            catch (Exception e)
            {
                Logger.Error("Failed to check physical memory. err: " + e.ToString());
                Logger.Error("ignoring physical memory check");
            }
        }
        #endregion

        #region Check for dot net
        /// <summary>
        /// Passes when .NET 4 full or 3.5 is installed, and the .NET 4 test runs first and
        /// short-circuits the other. Otherwise, when the OEM requires 3.5, bit 9 (512) is set. When
        /// it doesn't, a .NET 2.0 SP2 install still passes, and without one bit 8 (256) is set.
        /// </summary>
        void CheckDotNetRequiredSetup(ref String reason, ref int compatibiltyValue,
                                        bool checkDotNet3Point5)
        {
            Logger.Info("Checking for dot net support");
            using (RegistryKey ndpKey = Registry.LocalMachine.OpenSubKey(
                                    @"SOFTWARE\Microsoft\NET Framework Setup\NDP"))
            {
                if (!CheckForDotnet4Full(ndpKey) && !CheckForDotnet3Point5(ndpKey))
                {
                    if (checkDotNet3Point5)
                    {
                        reason = reason + Locale.Strings.GetLocalizedString(
                                PreInstallCheckCode.DOTNET35_FULLREQUIRED.ToString()) + "\n";
                        SetBit(ref compatibiltyValue, (int)PreInstallCheckCode.DOTNET35_FULLREQUIRED);
                    }
                    else if (!CheckForDotNetSp2(ndpKey))
                    {
                        reason = reason + Locale.Strings.GetLocalizedString(
                                PreInstallCheckCode.DOTNET2_SP2REQUIRED.ToString()) + "\n";
                        SetBit(ref compatibiltyValue, (int)PreInstallCheckCode.DOTNET2_SP2REQUIRED);
                    }
                }
            }
        }
        /// <summary>
        /// Reads Install and SP under NDP\v2.0.50727 and passes only for Install == 1 and SP == 2
        /// exactly, so SP 1 fails.
        /// </summary>
        bool CheckForDotNetSp2(RegistryKey dotnetNDPKey)
        {
            Logger.Info("Checking for dot net 2 sp2 installation");
            using (RegistryKey NetFW2SP2Key = dotnetNDPKey.OpenSubKey("v2.0.50727"))
            {
                if (NetFW2SP2Key == null)
                {
                    Logger.Error("Machine does not have dot net sp2 installed");
                    return false;
                }
                else
                {
                    Int32 install = (Int32)NetFW2SP2Key.GetValue("Install");
                    Int32 sp = (Int32)NetFW2SP2Key.GetValue("SP");
                    if (install != 1 || sp != 2)
                    {
                        Logger.Error("Machine does not have dot net sp2 installed");
                        return false;
                    }
                }
            }
            Logger.Info("Machine has dotnet 2 installed");
            return true;
        }
        /// <summary>
        /// Passes only when NDP\v3.5 exists with Install equal to 1.
        /// </summary>
        bool CheckForDotnet3Point5(RegistryKey dotnetNDPKey)
        {
            Logger.Info("Checking for dotnet 3.5 installation");
            using (RegistryKey NetFW35Key = dotnetNDPKey.OpenSubKey("v3.5"))
            {
                if (NetFW35Key == null)
                {
                    Logger.Error("Machine does not have dot net 3.5 installed");
                    return false;
                }
                else
                {
                    Int32 install = (Int32)NetFW35Key.GetValue("Install");
                    if (install != 1)
                    {
                        Logger.Error("Machine does not have dot net 3.5 installed");
                        return false;
                    }
                }
            }
            Logger.Info("Machine has dot net 3.5 installed");
            return true;
        }
        /// <summary>
        /// Passes only when NDP\v4\Full exists with Install equal to 1; the nested path is opened
        /// in a single OpenSubKey call.
        /// </summary>
        bool CheckForDotnet4Full(RegistryKey dotnetNDPKey)
        {
            Logger.Info("Checking for dotnet 4 full installation");
            using (RegistryKey NetFW4FullKey = dotnetNDPKey.OpenSubKey(@"v4\Full"))
            {
                if (NetFW4FullKey == null)
                {
                    Logger.Error("Machine does not have dot net 4 full installed");
                    return false;
                }
                else
                {
                    Int32 install = (Int32)NetFW4FullKey.GetValue("Install");
                    if (install != 1)
                    {
                        Logger.Error("Machine does not have dot net 4 full installed");
                        return false;
                    }
                }
            }
            Logger.Info("Machine has dot net 4 full is installed");
            return true;
        }
        #endregion
    }
}
