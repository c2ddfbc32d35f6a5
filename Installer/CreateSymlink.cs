/*
 * On 64-bit Windows, makes the Wow6432Node path a registry symbolic link to the product's key, and
 * can delete that link again. The .NET registry classes can neither create nor open links, so
 * advapi32 is called with the link options. Deletion opens the link itself instead of its target
 * and removes it with NtDeleteKey.
 */
using BrilaLix.hyperDroid.Common;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace BrilaLix.hyperDroid.Installer
{
    /// <summary>
    /// 32-bit programs on 64-bit Windows see HKLM\SOFTWARE through Wow6432Node; a registry link
    /// there shows them the product's key.
    /// </summary>
    static class CreateSymlink
    {
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "RegCreateKeyExW")]
        private static extern int RegCreateKeyEx(UIntPtr hKey, string subKey, int reserved, string lpClass, int options,
            int samDesired, IntPtr securityAttributes, out UIntPtr result, out int disposition);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "RegSetValueExW")]
        private static extern int RegSetValueEx(UIntPtr hKey, string valueName, int reserved, int type, byte[] data, int cbData);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "RegOpenKeyExW")]
        private static extern int RegOpenKeyEx(UIntPtr hKey, string subKey, int options, int samDesired, out UIntPtr result);

        [DllImport("advapi32.dll")]
        private static extern int RegCloseKey(UIntPtr hKey);

        [DllImport("ntdll.dll")]
        private static extern int NtDeleteKey(UIntPtr hKey);

        private static readonly UIntPtr HKEY_LOCAL_MACHINE = new UIntPtr(0x80000002u);
        private const int REG_OPTION_CREATE_LINK = 2;
        private const int REG_OPTION_OPEN_LINK = 8;
        private const int REG_OPENED_EXISTING_KEY = 2;
        private const int REG_LINK = 6;
        private const int KEY_ALL_ACCESS = 0xF003F;
        private const int KEY_CREATE_LINK = 0x20;
        private const int KEY_WOW64_64KEY = 0x100;
        private const int DELETE = 0x10000;
        private const string LinkPath = @"SOFTWARE\Wow6432Node\BrilaLix\hyperDroid";

        public static bool SymlinkCreator()
        {
            // A 32-bit OS has no Wow6432Node, so there is nothing to link and that counts as
            // success.
            if (!Utils.IsOs64Bit())
            {
                return true;
            }
            UIntPtr key;
            int disposition;
            // KEY_WOW64_64KEY keeps the path literal in the 64-bit view, so a 32-bit caller's
            // access is not redirected a second time.
            int rc = RegCreateKeyEx(HKEY_LOCAL_MACHINE, LinkPath, 0, null, REG_OPTION_CREATE_LINK,
                KEY_ALL_ACCESS | KEY_CREATE_LINK | KEY_WOW64_64KEY, IntPtr.Zero, out key, out disposition);
            if (rc != 0)
            {
                Logger.Error("Creating registry link {0} failed with {1}", LinkPath, rc);
                return false;
            }
            try
            {
                // Any existing key at that path counts as the link being in place. Its target is
                // neither checked nor changed.
                if (disposition == REG_OPENED_EXISTING_KEY)
                {
                    Logger.Info("Registry link {0} already exists", LinkPath);
                    return true;
                }
                // The target is a native path, \REGISTRY\MACHINE\ followed by the key path. It is
                // stored as UTF-16 without a terminating null, in a REG_LINK value named
                // SymbolicLinkValue.
                byte[] target = Encoding.Unicode.GetBytes(@"\REGISTRY\MACHINE\" + Strings.RegBasePath);
                rc = RegSetValueEx(key, "SymbolicLinkValue", 0, REG_LINK, target, target.Length);
                Logger.Info("Registry link {0} target set with {1}", LinkPath, rc);
                return rc == 0;
            }
            finally
            {
                RegCloseKey(key);
            }
        }

        internal static void DeleteSymlink()
        {
            UIntPtr key;
            // Opening with REG_OPTION_OPEN_LINK gets the link key and not its target, so only the
            // link is deleted. When no link exists, the open fails and nothing happens.
            if (RegOpenKeyEx(HKEY_LOCAL_MACHINE, LinkPath, REG_OPTION_OPEN_LINK, DELETE | KEY_WOW64_64KEY, out key) == 0)
            {
                Logger.Info("Deleting registry link {0}: {1}", LinkPath, NtDeleteKey(key));
                RegCloseKey(key);
            }
        }
    }
}
