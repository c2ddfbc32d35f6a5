using BrilaLix.hyperDroid.Common;
using Microsoft.Win32;
using System;
using System.IO;
using System.Linq;

namespace BrilaLix.hyperDroid.Installer
{
    /// <summary>
    /// Backs up, preserves and restores the user's data: the Android data disks (a sparsefs pair
    /// or a vdi pair in DataDir\Android), the gadget data, old logs, the game manager's data and
    /// the campaign codes in the registry. Data kept across installs waits in TEMP under the names
    /// the pre-install disk check looks for.
    /// </summary>
    class BSData
    {
        private static readonly string[] sAndroidNames = { "Data.sparsefs", "SDCard.sparsefs", "Data.vdi", "SDCard.vdi" };
        private static readonly string[] sTempNames = { "BST_Data.sparsefs_backup", "BST_SDCard.sparsefs_backup", "Data.vdi_backup", "SDCard.vdi_backup" };
        private static readonly string[] sCaCodeNames = { "CaCode", "PCode", "CaSelector" };
        private const string GadgetFolder = @"UserData\Gadget";
        private const string GadgetTempName = "Gadget_backup";

        private static string TempDir
        {
            get { return InstallerUtils.InstallerUtils.TempDir; }
        }

        private static string CaCodeBackupFile
        {
            get { return Path.Combine(TempDir, "BrilaLix_CaCodes.txt"); }
        }

        private static bool MoveItem(string src, string dst)
        {
            if (Directory.Exists(src))
            {
                return InstallerUtils.InstallerUtils.MoveBackUpFoldersToOrigin(src, dst);
            }
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(dst));
                File.Delete(dst);
                File.Move(src, dst);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("Moving {0} to {1} failed: {2}", src, dst, ex.ToString());
                return false;
            }
        }

        // Moves the sparsefs pair, or else the vdi pair, from one folder to another under the given names;
        // false only when a move fails (no pair is nothing to move).
        private static bool MoveAndroidData(string fromDir, string[] fromNames, string toDir, string[] toNames)
        {
            for (int pair = 0; pair < sAndroidNames.Length; pair += 2)
            {
                string[] src = { Path.Combine(fromDir, fromNames[pair]), Path.Combine(fromDir, fromNames[pair + 1]) };
                if (src.All(s => Directory.Exists(s) || File.Exists(s)))
                {
                    Logger.Info("Moving Android data {0} and {1} to {2}", src[0], src[1], toDir);
                    return MoveItem(src[0], Path.Combine(toDir, toNames[pair])) && MoveItem(src[1], Path.Combine(toDir, toNames[pair + 1]));
                }
            }
            Logger.Info("No Android data in {0}", fromDir);
            return true;
        }

        private static bool MoveIfPresent(string src, string dst)
        {
            if (!Directory.Exists(src))
            {
                Logger.Info("Nothing to move at {0}", src);
                return true;
            }
            return MoveItem(src, dst);
        }

        /// <summary>
        /// Keeps the campaign codes of the installed version for the registry of the new one.
        /// </summary>
        public void BackUpCaCodePCodeNCaSelector()
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Strings.RegBasePath))
                {
                    string[] lines = sCaCodeNames.Where(n => key != null && key.GetValue(n) != null)
                        .Select(n => n + "=" + key.GetValue(n)).ToArray();
                    File.WriteAllLines(CaCodeBackupFile, lines);
                    Logger.Info("Backed up {0} campaign codes", lines.Length);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Campaign code backup failed: {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Writes the campaign codes that BackUpCaCodePCodeNCaSelector kept into the new key.
        /// </summary>
        internal static void RestoreCaCodePCodeNCaSelector(RegistryKey key)
        {
            if (!File.Exists(CaCodeBackupFile))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(CaCodeBackupFile))
            {
                int eq = line.IndexOf('=');
                key.SetValue(line.Substring(0, eq), line.Substring(eq + 1));
            }
            File.Delete(CaCodeBackupFile);
        }

        public bool BackUpPreviousFoldersDuringUpgrade(string srcDir, string backupDir)
        {
            if (!Directory.Exists(srcDir))
            {
                Logger.Info("{0} does not exist, nothing to back up", srcDir);
                return true;
            }
            Logger.Info("Backing up {0} to {1}", srcDir, backupDir);
            return InstallerUtils.InstallerUtils.MoveBackUpFoldersToOrigin(srcDir, backupDir);
        }

        public bool RestoreAndroidUserDataDuringUpgrade(InstallerProperties installerProperties)
        {
            return MoveAndroidData(Path.Combine(installerProperties.BackupDataDir, "Android"), sAndroidNames,
                Path.Combine(installerProperties.DataDir, "Android"), sAndroidNames);
        }

        public bool RestoreGadgetUserDataDuringUpgrade(string backupDataDir, string dataDir)
        {
            return MoveIfPresent(Path.Combine(backupDataDir, GadgetFolder), Path.Combine(dataDir, GadgetFolder));
        }

        /// <summary>
        /// Moves the old version's log files beside the new ones; a new log keeps its name.
        /// </summary>
        public void RestoreOldLogsDuringUpgrade(string backupDataDir, string dataDir, InstallerProperties installerProperties)
        {
            string oldLogs = Path.Combine(backupDataDir, "Logs");
            string logs = Path.Combine(dataDir, "Logs");
            if (!Directory.Exists(oldLogs))
            {
                return;
            }
            Directory.CreateDirectory(logs);
            foreach (string file in Directory.GetFiles(oldLogs))
            {
                string dst = Path.Combine(logs, Path.GetFileName(file));
                if (!File.Exists(dst))
                {
                    File.Move(file, dst);
                }
            }
        }

        /// <summary>
        /// Brings back every file of the old game manager folder that the new version did not bring.
        /// </summary>
        public void RestoreGameManagerDataDuringUpgrade(string backupGameManagerDir, string gameManagerDir)
        {
            if (!Directory.Exists(backupGameManagerDir))
            {
                Logger.Info("Nothing to restore at {0}", backupGameManagerDir);
                return;
            }
            foreach (string file in Directory.GetFiles(backupGameManagerDir, "*", SearchOption.AllDirectories))
            {
                string dst = Path.Combine(gameManagerDir, file.Substring(backupGameManagerDir.Length).TrimStart(Path.DirectorySeparatorChar, '\\'));
                if (!File.Exists(dst))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(dst));
                    File.Copy(file, dst);
                }
            }
        }

        public bool RestoreAndroidUserData(InstallerProperties installerProperties)
        {
            return MoveAndroidData(TempDir, sTempNames, Path.Combine(installerProperties.DataDir, "Android"), sAndroidNames);
        }

        public bool RestoreGadgetUserData(string dataDir)
        {
            return MoveIfPresent(Path.Combine(TempDir, GadgetTempName), Path.Combine(dataDir, GadgetFolder));
        }

        public bool PreserveAndroidUserData(string dataDir)
        {
            return MoveAndroidData(Path.Combine(dataDir, "Android"), sAndroidNames, TempDir, sTempNames);
        }

        public bool PreserveGadgerUserData(string dataDir)
        {
            return MoveIfPresent(Path.Combine(dataDir, GadgetFolder), Path.Combine(TempDir, GadgetTempName));
        }
    }
}
