/*
 * Static helpers that the install, upgrade, rollback and uninstall steps run against the machine.
 * BackUpRegFile saves registry keys to text files in TEMP, and RestoreRegistry puts them back;
 * both must be given the same path so that RegBackupFile names the same file. Folders are moved,
 * restored and deleted, with the installer's own payload folders kept. Shortcuts, the Windows
 * library, Programs and Features entries and permissions are written directly. The installed
 * version's tools run from the InstallDir in its registry key, so those calls need the key to
 * still exist.
 */
using BrilaLix.hyperDroid.Common;
using BrilaLix.hyperDroid.Installer;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;

namespace BrilaLix.hyperDroid.InstallerUtils
{
    /// <summary>
    /// The installer's operations on the machine: registry backups, folders, shortcuts,
    /// permissions, the previous version and the product's own tools.
    /// </summary>
    public static class InstallerUtils
    {
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern int SHGetFolderPath(IntPtr hwndOwner, int nFolder, IntPtr hToken, uint dwFlags, StringBuilder pszPath);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// Shell folder IDs for the all-users desktop and start menu, passed to GetFolderPath.
        /// </summary>
        private const int CSIDL_COMMON_DESKTOPDIRECTORY = 0x19;
        private const int CSIDL_COMMON_STARTMENU = 0x16;
        private const int WM_USER = 0x0400;
        // Tells the OEM's window that the upgrade failed and the previous version is back.
        private const int WM_UPGRADE_FAILED = WM_USER + 1;
        /// <summary>
        /// Programs and Features reads its entries from the subkeys of this HKLM path.
        /// </summary>
        private const string ControlPanelRegPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        // OEM name -> { window class, window title } of the OEM's own window.
        public static Dictionary<string, string[]> sOemWindowMapper = new Dictionary<string, string[]>
        {
            { "brilalix", new[] { "BrilaLixGameManagerWindow", "BrilaLix" } },
        };

        // Windows' TEMP folder, where backups and preserved user data are kept.
        internal static string TempDir
        {
            // Falls back to the framework's temp path when TEMP is unset. A backup is found again
            // only if TEMP resolves the same way at restore time.
            get { return Environment.GetEnvironmentVariable("TEMP") ?? Path.GetTempPath(); }
        }

        private static string RegBackupFile(string regPath)
        {
            // Backslashes become underscores to give one flat file name: SOFTWARE\A\B becomes
            // SOFTWARE_A_B.regbak in TempDir. A second backup of the same path overwrites the
            // first.
            return Path.Combine(TempDir, regPath.Replace('\\', '_') + ".regbak");
        }

        /// <summary>
        /// Saves the HKLM key and its subkeys to a file in TEMP, one "[subkey]" line per key and
        /// one "name\tkind\tvalue" line per value.
        /// </summary>
        public static bool BackUpRegFile(string regPath)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(regPath))
                {
                    // A missing key is a failure and leaves any older backup file in place.
                    if (key == null)
                    {
                        Logger.Error("Registry key {0} is missing, nothing to back up", regPath);
                        return false;
                    }
                    List<string> lines = new List<string>();
                    ExportKey(key, "", lines);
                    File.WriteAllLines(RegBackupFile(regPath), lines);
                }
                Logger.Info("Backed up registry {0} to {1}", regPath, RegBackupFile(regPath));
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("Registry backup of {0} failed: {1}", regPath, ex.ToString());
                return false;
            }
        }

        private static void ExportKey(RegistryKey key, string subPath, List<string> lines)
        {
            // The header holds the path relative to the backed-up key, and is empty for that key
            // itself. RestoreRegistry joins it back onto regPath.
            lines.Add("[" + subPath + "]");
            foreach (string name in key.GetValueNames())
            {
                RegistryValueKind kind = key.GetValueKind(name);
                // DoNotExpandEnvironmentNames keeps %VAR% text in expandable strings as stored, so
                // the restore writes back the same unexpanded value.
                object value = key.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                // Names and text are Base64 of UTF-8, so tabs, line breaks and the nulls that join
                // a multi-string can't break the tab- and line-based format. Numbers are written
                // as decimal text. Example: MultiString ["a","b"] becomes the Base64 of "a\0b".
                string text = kind == RegistryValueKind.Binary ? Convert.ToBase64String((byte[])value)
                    : kind == RegistryValueKind.MultiString ? Encode(string.Join("\0", (string[])value))
                    : kind == RegistryValueKind.DWord || kind == RegistryValueKind.QWord ? value.ToString()
                    : Encode(value.ToString());
                // The kind is written by its enum name, such as DWord, which RestoreRegistry
                // parses back with Enum.Parse.
                lines.Add(Encode(name) + "\t" + kind + "\t" + text);
            }
            foreach (string name in key.GetSubKeyNames())
            {
                using (RegistryKey sub = key.OpenSubKey(name))
                {
                    // Depth-first: a key's values come before any of its subkeys, and every subkey
                    // gets its own header, such as [A\B] after [A].
                    ExportKey(sub, subPath.Length == 0 ? name : subPath + "\\" + name, lines);
                }
            }
        }

        private static string Encode(string s)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
        }

        private static string Decode(string s)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(s));
        }

        /// <summary>
        /// Replaces the HKLM key with what BackUpRegFile saved.
        /// </summary>
        public static bool RestoreRegistry(string regPath)
        {
            try
            {
                string file = RegBackupFile(regPath);
                if (!File.Exists(file))
                {
                    Logger.Error("No registry backup {0}", file);
                    return false;
                }
                // The whole existing tree is deleted first, so values and subkeys added after the
                // backup don't survive. Passing false means a missing key is not an error.
                Registry.LocalMachine.DeleteSubKeyTree(regPath, false);
                RegistryKey key = null;
                foreach (string line in File.ReadAllLines(file))
                {
                    // Each header closes the key being filled and creates the next one. Values go
                    // to the key created last, so the header order from ExportKey matters.
                    if (line.StartsWith("["))
                    {
                        if (key != null)
                        {
                            key.Close();
                        }
                        // Strips the brackets: "[A\B]" gives A\B, written under regPath\A\B, while
                        // "[]" gives the key itself.
                        string sub = line.Substring(1, line.Length - 2);
                        key = Registry.LocalMachine.CreateSubKey(sub.Length == 0 ? regPath : regPath + "\\" + sub);
                        continue;
                    }
                    string[] parts = line.Split('\t');
                    RegistryValueKind kind = (RegistryValueKind)Enum.Parse(typeof(RegistryValueKind), parts[1]);
                    // Each kind is decoded the way ExportKey encoded it. String, ExpandString and
                    // any other kind fall to the last branch and are written back as text with
                    // their recorded kind.
                    object value = kind == RegistryValueKind.Binary ? Convert.FromBase64String(parts[2])
                        : kind == RegistryValueKind.MultiString ? (object)Decode(parts[2]).Split('\0')
                        : kind == RegistryValueKind.DWord ? int.Parse(parts[2])
                        : kind == RegistryValueKind.QWord ? (object)long.Parse(parts[2])
                        : Decode(parts[2]);
                    key.SetValue(Decode(parts[0]), value, kind);
                }
                if (key != null)
                {
                    key.Close();
                }
                Logger.Info("Restored registry {0}", regPath);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("Registry restore of {0} failed: {1}", regPath, ex.ToString());
                return false;
            }
        }

        public static void GrantAllAccessPermission(string regPath)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(regPath, true))
                {
                    // Adds a Full Control allow rule for Everyone, inherited by subkeys, to the
                    // existing rules. Every failure is logged, not thrown.
                    RegistrySecurity security = key.GetAccessControl();
                    security.AddAccessRule(new RegistryAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                        RegistryRights.FullControl, InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow));
                    key.SetAccessControl(security);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Could not grant access to registry {0}: {1}", regPath, ex.Message);
            }
        }

        /// <summary>
        /// Runs one of the installed product's own tools, from the InstallDir in its registry, and
        /// waits for it; a missing tool or a failure is logged.
        /// </summary>
        private static void RunProductTool(string exeName, string args)
        {
            // InstallDir comes from the installed product's key, so after DeleteBrilalixRegistry
            // these tools are no longer found and only an info line is written.
            string installDir = Utils.GetProductRegistryValue("InstallDir");
            try
            {
                if (!string.IsNullOrEmpty(installDir) && File.Exists(Path.Combine(installDir, exeName)))
                {
                    Utils.RunCommand(Path.Combine(installDir, exeName), args);
                }
                else
                {
                    Logger.Info("No installed {0} to run", exeName);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("{0} {1} failed: {2}", exeName, args, ex.ToString());
            }
        }

        /// <summary>
        /// Stops every running instance of the installed player with its own quit tool.
        /// </summary>
        public static void QuitBrilalixHard()
        {
            RunProductTool("HD-QuitMultiInstance.exe", "");
        }

        private static string FullPath(string dir)
        {
            // Normalises a path for comparison: separators unified, the path made absolute and
            // trailing separators removed, so "C:\A\" and "C:\A" compare equal.
            return Path.GetFullPath(dir.Replace('\\', Path.DirectorySeparatorChar)).TrimEnd(Path.DirectorySeparatorChar);
        }

        // ProgramFiles or ProgramData beside the installer: the Simulator keeps its deploy tool
        // folder and runs it again, so no install or rollback takes them away.
        private static bool IsInstallerPayload(string dir)
        {
            // True only for the two folders directly under the installer's base folder, not for
            // their subfolders.
            return new[] { "ProgramFiles", "ProgramData" }.Any(payload =>
                FullPath(dir) == FullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, payload)));
        }

        /// <summary>
        /// Moves srcDir to dstDir; into an existing dstDir the files are moved one by one,
        /// replacing what is there.
        /// </summary>
        public static bool MoveDirectory(string srcDir, string dstDir)
        {
            try
            {
                // When source and destination are the same folder, ignoring case, there is nothing
                // to move, and moving a folder onto itself would fail.
                if (string.Equals(FullPath(srcDir), FullPath(dstDir), StringComparison.OrdinalIgnoreCase))
                {
                    Logger.Info("{0} is already in place", dstDir);
                    return true;
                }
                // The payload beside the installer stays for the next install: it is copied.
                if (IsInstallerPayload(srcDir))
                {
                    Logger.Info("Copying the installer's payload {0} to {1}", srcDir, dstDir);
                    Utils.CopyRecursive(srcDir, dstDir);
                    return true;
                }
                if (!Directory.Exists(dstDir))
                {
                    // Only the parent is created, since Directory.Move needs the destination
                    // itself not to exist.
                    Directory.CreateDirectory(Path.GetDirectoryName(FullPath(dstDir)));
                    try
                    {
                        Directory.Move(srcDir, dstDir);
                    }
                    catch (IOException)
                    {
                        // Another volume: copy, then remove the source.
                        Utils.CopyRecursive(srcDir, dstDir);
                        // If the copy throws, the source is kept. The outer catch logs the error
                        // and returns false, leaving a partial copy at dstDir.
                        Directory.Delete(srcDir, true);
                    }
                    return true;
                }
                // Merges into an existing dstDir: each file replaces its namesake (File.Delete
                // does nothing when it is absent), then subfolders merge recursively. A failing
                // subfolder returns false, with the earlier files already moved.
                foreach (string file in Directory.GetFiles(srcDir))
                {
                    string dst = Path.Combine(dstDir, Path.GetFileName(file));
                    File.Delete(dst);
                    File.Move(file, dst);
                }
                foreach (string dir in Directory.GetDirectories(srcDir))
                {
                    if (!MoveDirectory(dir, Path.Combine(dstDir, Path.GetFileName(dir))))
                    {
                        return false;
                    }
                }
                // Runs only after every file and subfolder has moved, so by now the source holds
                // nothing.
                Directory.Delete(srcDir, true);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("Moving {0} to {1} failed: {2}", srcDir, dstDir, ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Puts a backup folder back in its original place, replacing what is there now.
        /// </summary>
        public static bool MoveBackUpFoldersToOrigin(string backupDir, string originDir)
        {
            try
            {
                // The origin is cleared first so that the backup replaces it whole instead of
                // merging into it. If clearing fails, the backup stays untouched and false is
                // returned.
                if (Directory.Exists(originDir))
                {
                    Directory.Delete(originDir, true);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Could not clear {0}: {1}", originDir, ex.ToString());
                return false;
            }
            return MoveDirectory(backupDir, originDir);
        }

        public static string GetFolderPath(int csidl)
        {
            // 260 characters is the MAX_PATH buffer the Win32 call expects. A nonzero HRESULT
            // becomes an exception for the caller.
            StringBuilder path = new StringBuilder(260);
            int hr = SHGetFolderPath(IntPtr.Zero, csidl, IntPtr.Zero, 0, path);
            if (hr != 0)
            {
                throw new InvalidOperationException(string.Format("SHGetFolderPath({0}) failed with 0x{1:X}", csidl, hr));
            }
            return path.ToString();
        }

        /// <summary>
        /// Writes a Windows shortcut (.lnk, the Shell Link binary format) to targetPath, with its
        /// folder as working directory and the given icon.
        /// </summary>
        public static bool CreateShorcut(string targetPath, string shortcutPath, string iconPath)
        {
            try
            {
                Logger.Info("Creating shortcut {0} -> {1}", shortcutPath, targetPath);
                Directory.CreateDirectory(Path.GetDirectoryName(shortcutPath));
                // The target path goes into LinkInfo as bytes of the default ANSI code page, null
                // included. Its length sets the offsets written below.
                byte[] basePath = Encoding.Default.GetBytes(targetPath + "\0");
                using (BinaryWriter w = new BinaryWriter(File.Create(shortcutPath)))
                {
                    // ShellLinkHeader: size, CLSID, flags HasLinkInfo|HasWorkingDir|HasIconLocation|IsUnicode,
                    // archive attribute, three times, size, icon index, SW_SHOWNORMAL, hotkey, reserved.
                    w.Write(0x4C);
                    w.Write(new Guid("00021401-0000-0000-C000-000000000046").ToByteArray());
                    w.Write(0x02 | 0x10 | 0x40 | 0x80);
                    w.Write(0x20);
                    // The three 8-byte file times are left zero.
                    w.Write(new byte[24]);
                    w.Write(0);
                    w.Write(0);
                    w.Write(1);
                    // 12 zero bytes cover the hotkey and the reserved fields, bringing the header
                    // to 0x4C (76) bytes: 4+16+4+4+24+4+4+4+12.
                    w.Write(new byte[12]);
                    // LinkInfo: header, VolumeID of a fixed drive with an empty label, the local base
                    // path and an empty common path suffix.
                    int volumeIdSize = 0x11;
                    // LinkInfoSize counts the 0x1C-byte header, the VolumeID, the path and the
                    // one-byte empty suffix. For "C:\a.exe" (9 bytes with its null) that is
                    // 28+17+9+1 = 55.
                    w.Write(0x1C + volumeIdSize + basePath.Length + 1);
                    w.Write(0x1C);
                    w.Write(1);
                    // These offsets all count from the start of LinkInfo: the VolumeID right after
                    // the header, the base path after the VolumeID, 0 for no network part, and the
                    // suffix right after the path.
                    w.Write(0x1C);
                    w.Write(0x1C + volumeIdSize);
                    w.Write(0);
                    w.Write(0x1C + volumeIdSize + basePath.Length);
                    // The VolumeID holds its size, drive type 3, serial 0 and a label offset of
                    // 0x10 pointing at the single zero byte that is the empty label; 4+4+4+4+1 =
                    // 17 = volumeIdSize.
                    w.Write(volumeIdSize);
                    w.Write(3);
                    w.Write(0);
                    w.Write(0x10);
                    w.Write((byte)0);
                    w.Write(basePath);
                    w.Write((byte)0);
                    // StringData, present because of the HasWorkingDir and HasIconLocation flags.
                    // Each string is a 16-bit character count followed by UTF-16 text without a
                    // null: first the target's folder as working directory, then the icon path.
                    foreach (string s in new[] { Path.GetDirectoryName(targetPath), iconPath })
                    {
                        w.Write((ushort)s.Length);
                        w.Write(Encoding.Unicode.GetBytes(s));
                    }
                    // Four zero bytes end the file as an empty list of extra data blocks.
                    w.Write(0);
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("Could not create shortcut {0}: {1}", shortcutPath, ex.ToString());
                return false;
            }
        }

        private static string StartMenuShortcut(string shortcutName)
        {
            // Start menu shortcuts go to the all-users Programs folder. Only the file name of
            // shortcutName is used, so a full path works as well.
            return Path.Combine(GetFolderPath(CSIDL_COMMON_STARTMENU), "Programs", Path.GetFileName(shortcutName));
        }

        /// <summary>
        /// Copies the desktop shortcut of that name (or path) into the start menu's Programs.
        /// </summary>
        public static void CreateStartMenuShortcut(string shortcutName)
        {
            try
            {
                // The start menu copy needs the desktop shortcut to exist already. If it doesn't,
                // File.Copy throws and only a log line records it.
                string desktopShortcut = Path.Combine(GetFolderPath(CSIDL_COMMON_DESKTOPDIRECTORY), Path.GetFileName(shortcutName));
                string startMenuShortcut = StartMenuShortcut(shortcutName);
                Directory.CreateDirectory(Path.GetDirectoryName(startMenuShortcut));
                File.Copy(desktopShortcut, startMenuShortcut, true);
                Logger.Info("Created start menu shortcut {0}", startMenuShortcut);
            }
            catch (Exception ex)
            {
                Logger.Error("Could not create start menu shortcut {0}: {1}", shortcutName, ex.ToString());
            }
        }

        public static void DeleteStartLauncherShortcut(string shortcutName)
        {
            // Unlike the start menu variant, shortcutName is combined as given, so a rooted path
            // replaces the desktop folder entirely.
            DeleteFileIfPresent(Path.Combine(GetFolderPath(CSIDL_COMMON_DESKTOPDIRECTORY), shortcutName));
        }

        public static void DeleteStartMenuShortcut(string shortcutName)
        {
            DeleteFileIfPresent(StartMenuShortcut(shortcutName));
        }

        private static void DeleteFileIfPresent(string file)
        {
            if (File.Exists(file))
            {
                Logger.Info("Deleting {0}", file);
                File.Delete(file);
            }
        }

        public static void ExecutePinUnpinTaskBarExe(string action)
        {
            // The action string is passed unchanged to HD-TaskbarPin.exe in the registry's
            // InstallDir.
            RunProductTool("HD-TaskbarPin.exe", action);
        }

        /// <summary>
        /// Creates the product's Windows library, pointing at the UserFiles folder in dataDir.
        /// </summary>
        public static void CreateLibrary(string installDir, string dataDir)
        {
            try
            {
                string userFiles = Path.Combine(dataDir, "UserFiles");
                Directory.CreateDirectory(userFiles);
                // The library file goes into the current user's roaming Libraries folder, so it is
                // created only for the user running the installer. Its XML names UserFiles as the
                // default save location.
                string libraries = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Microsoft\Windows\Libraries");
                Directory.CreateDirectory(libraries);
                // SecurityElement.Escape escapes &, <, > and quotes, so paths containing them keep
                // the XML well formed.
                File.WriteAllText(Path.Combine(libraries, "BrilaLix.library-ms"), string.Format(
                    "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<libraryDescription xmlns=\"http://schemas.microsoft.com/windows/2009/library\">\n" +
                    "  <name>BrilaLix</name>\n  <iconReference>{0}</iconReference>\n  <searchConnectorDescriptionList>\n" +
                    "    <searchConnectorDescription>\n      <isDefaultSaveLocation>true</isDefaultSaveLocation>\n" +
                    "      <simpleLocation><url>{1}</url></simpleLocation>\n    </searchConnectorDescription>\n" +
                    "  </searchConnectorDescriptionList>\n</libraryDescription>\n",
                    SecurityElement.Escape(Path.Combine(installDir, "ProductLogo.ico")), SecurityElement.Escape(userFiles)));
                Logger.Info("Created library for {0}", userFiles);
            }
            catch (Exception ex)
            {
                Logger.Error("Could not create the library: {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Adds the radio interface settings that turn on messaging to the Android data that is
        /// about to be deployed.
        /// </summary>
        public static void AddMessagingSupport()
        {
            try
            {
                // The file is written beside the installer, into the ProgramData payload, so this
                // must run before that payload is deployed. An existing ril.conf is overwritten.
                string androidDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ProgramData", "Android");
                Directory.CreateDirectory(androidDir);
                File.WriteAllText(Path.Combine(androidDir, "ril.conf"), "ril.messaging=1\n");
                Logger.Info("Added messaging support to {0}", androidDir);
            }
            catch (Exception ex)
            {
                Logger.Error("Could not add messaging support: {0}", ex.ToString());
            }
        }

        public static void DeleteRegistrySymlinkIfPresent()
        {
            CreateSymlink.DeleteSymlink();
        }

        public static void DeleteBrilalixRegistry()
        {
            // Passing false means removing an absent key does nothing.
            Registry.LocalMachine.DeleteSubKeyTree(Strings.RegBasePath, false);
        }

        private static bool GrantFolderAccess(string dir, WellKnownSidType sid)
        {
            try
            {
                DirectoryInfo di = new DirectoryInfo(dir);
                DirectorySecurity security = di.GetAccessControl();
                // The rule is added to the folder's existing ones and is inherited by subfolders
                // and files. Errors are logged and reported as false.
                security.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(sid, null), FileSystemRights.FullControl,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow));
                di.SetAccessControl(security);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("Could not set permissions on {0}: {1}", dir, ex.Message);
                return false;
            }
        }

        public static void ModifyDirectoryPermissionsForEveryone(string dir)
        {
            GrantFolderAccess(dir, WellKnownSidType.WorldSid);
        }

        public static void ModifyDirectoryPermissionsForAllUsers(string dir)
        {
            // BuiltinUsersSid is the local Users group, a narrower set than Everyone.
            GrantFolderAccess(dir, WellKnownSidType.BuiltinUsersSid);
        }

        public static bool SetFolderPermissions(string dir)
        {
            // The same grant as ModifyDirectoryPermissionsForEveryone, but its result is returned.
            return GrantFolderAccess(dir, WellKnownSidType.WorldSid);
        }

        /// <summary>
        /// Adds the product to Programs and Features, with its uninstaller.
        /// </summary>
        public static bool CreateControlPanelRegistry()
        {
            try
            {
                // InstallDir comes from the product key, which CreateRegistry writes. Without that
                // key, the path join throws and false is returned.
                string installDir = Utils.GetProductRegistryValue("InstallDir");
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ControlPanelRegPath + @"\BrilaLix"))
                {
                    key.SetValue("DisplayName", "BrilaLix App Player");
                    key.SetValue("DisplayVersion", Strings.ProductVersion);
                    key.SetValue("Publisher", "BrilaLix");
                    key.SetValue("InstallLocation", installDir);
                    key.SetValue("DisplayIcon", Path.Combine(installDir, "ProductLogo.ico"));
                    key.SetValue("UninstallString", "\"" + Path.Combine(installDir, "HD-DeployTool_Uninstaller.exe") + "\"");
                    // Setting NoModify and NoRepair to 1 leaves only Uninstall for this entry in
                    // Programs and Features.
                    key.SetValue("NoModify", 1);
                    key.SetValue("NoRepair", 1);
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("Could not create the control panel entry: {0}", ex.ToString());
                return false;
            }
        }

        public static void DeleteControlPanelRegistry()
        {
            Registry.LocalMachine.DeleteSubKeyTree(ControlPanelRegPath + @"\BrilaLix", false);
        }

        /// <summary>
        /// Removes the Programs and Features entries that older MSI-based versions left, which are
        /// named by a product code GUID.
        /// </summary>
        public static void DeleteMSIEntryInRegistryIfExists()
        {
            using (RegistryKey uninstall = Registry.LocalMachine.OpenSubKey(ControlPanelRegPath, true))
            {
                if (uninstall == null)
                {
                    return;
                }
                // Only subkeys named like a GUID, starting with '{', are looked at. An entry with
                // no DisplayName reads as empty text and is kept.
                foreach (string name in uninstall.GetSubKeyNames().Where(n => n.StartsWith("{")))
                {
                    string displayName;
                    using (RegistryKey entry = uninstall.OpenSubKey(name))
                    {
                        displayName = Convert.ToString(entry.GetValue("DisplayName"));
                    }
                    if (displayName.StartsWith("BrilaLix"))
                    {
                        Logger.Info("Deleting MSI entry {0} ({1})", name, displayName);
                        // Deleting inside this loop is fine because the subkey names were read
                        // into an array first.
                        uninstall.DeleteSubKeyTree(name);
                    }
                }
            }
        }

        public static void DeleteBackUpPostUpgrade(string backupInstallDir, string backupDataDir, string backupGameManagerDir)
        {
            foreach (string dir in new[] { backupInstallDir, backupDataDir, backupGameManagerDir })
            {
                try
                {
                    // Each backup is deleted on its own, so one failure or empty path doesn't keep
                    // the others.
                    if (!string.IsNullOrEmpty(dir) && Directory.Exists(dir))
                    {
                        Logger.Info("Deleting backup {0}", dir);
                        Directory.Delete(dir, true);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("Could not delete backup {0}: {1}", dir, ex.ToString());
                }
            }
        }

        /// <summary>
        /// Runs the installed version's own uninstaller silently.
        /// </summary>
        public static void UninstallPreviousVersion()
        {
            // -s is passed to the installed uninstaller as is, and RunProductTool waits for it to
            // exit.
            RunProductTool("HD-DeployTool_Uninstaller.exe", "-s");
        }

        /// <summary>
        /// Removes the deployed folders (not the installer's payload, which a deploy leaves in
        /// place) and the product's registry entries; a failure throws.
        /// </summary>
        public static void DeleteBrilaLixFoldersAndRegistries(string installDir, string dataDir, string gameManagerDir)
        {
            foreach (string dir in new[] { installDir, dataDir, gameManagerDir })
            {
                // Payload folders beside the installer are skipped. A delete failure here throws
                // to the caller, and the registry steps below don't run.
                if (!string.IsNullOrEmpty(dir) && Directory.Exists(dir) && !IsInstallerPayload(dir))
                {
                    Logger.Info("Deleting {0}", dir);
                    Directory.Delete(dir, true);
                }
            }
            // The link goes first, then the key it points to, then the Programs and Features
            // entry. Each step ignores a key that is missing.
            DeleteRegistrySymlinkIfPresent();
            DeleteBrilalixRegistry();
            DeleteControlPanelRegistry();
        }

        public static void NotifyUpgradeFailedToParentWindow(string className, string windowName)
        {
            // Class and title must both match exactly. A missing window is logged, not treated as
            // an error.
            IntPtr hwnd = FindWindow(className, windowName);
            if (hwnd == IntPtr.Zero)
            {
                Logger.Info("No window {0} \"{1}\" to notify", className, windowName);
                return;
            }
            // The message carries no parameters; the window recognises it only by its number,
            // WM_USER + 1.
            InstallerUi.SendMessage(hwnd, WM_UPGRADE_FAILED, IntPtr.Zero, IntPtr.Zero);
            Logger.Info("Notified window {0} of the failed upgrade", className);
        }

        public static string GetInstallType(InstallerProperties installerProperties)
        {
            // Recover mode wins over upgrade: both flags set give RECOVER_INSTALL, and neither
            // gives FRESH_INSTALL.
            InstallType type = installerProperties.IsRecoverMode ? InstallType.RECOVER_INSTALL
                : installerProperties.IsUpgradeScenario ? InstallType.UPGRADE_INSTALL : InstallType.FRESH_INSTALL;
            return type.ToString();
        }

        /// <summary>
        /// Sends the machine's OS, processor, memory and graphics to the cloud's statistics.
        /// </summary>
        public static void PrepareAndSendSystemInfoStats(InstallerProperties installerProperties)
        {
            try
            {
                string osName, servicePack, osArch;
                // The bool result is ignored. On a non-NT platform, osName is the platform's name
                // and the other fields are still filled.
                Utils.GetOSInfo(out osName, out servicePack, out osArch);
                NameValueCollection data = new NameValueCollection();
                data["os"] = osName;
                data["service_pack"] = servicePack;
                data["arch"] = osArch;
                data["processor"] = Device.Profile.GetSysInfo("Select Name from Win32_Processor");
                data["memory"] = Device.Profile.GetSysInfo("Select TotalPhysicalMemory from Win32_ComputerSystem");
                data["gl_vendor"] = installerProperties.GlVendor;
                data["gl_renderer"] = installerProperties.GlRenderer;
                data["gl_version"] = installerProperties.GlVersion;
                data["install_type"] = GetInstallType(installerProperties);
                data["version"] = Strings.ProductVersion;
                data["oem"] = Oem.Instance.OEM;
                // Sent synchronously on the calling thread; any network error is logged and the
                // install goes on.
                HTTP.Client.Post(Strings.ChannelsUrl + "/stats/systeminfo", data, null, false);
            }
            catch (Exception ex)
            {
                Logger.Error("Could not send system info: {0}", ex.ToString());
            }
        }

        public static void LaunchBrilalix()
        {
            // Reads InstallDir from the product key, so this must run after CreateRegistry. The
            // launcher is started directly, without the shell, and is not waited for.
            string launcher = Path.Combine(Utils.GetProductRegistryValue("InstallDir"), "HD-StartLauncher.exe");
            Logger.Info("Launching {0}", launcher);
            Process.Start(new ProcessStartInfo(launcher) { UseShellExecute = false });
        }
    }
}
