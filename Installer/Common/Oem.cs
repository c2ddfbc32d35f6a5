/*
 * Holds the OEM settings as properties with defaults and fills them once, through Instance, from
 * Oem.cfg in the installer's folder. Each "Key=Value" line is matched by reflection to a public
 * property of the same name, so a new setting needs only a new property. Bool, string and
 * string-list properties are supported, and unknown keys are only logged.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;

namespace BrilaLix.hyperDroid.Common
{
    /// <summary>
    /// The OEM's settings, read from the plain key=value file Oem.cfg beside the installer. A key
    /// missing from the file keeps the default below; '#' starts a comment line.
    /// </summary>
    public class Oem
    {
        private static Oem sInstance;

        /// <summary>
        /// Created on the first get and reused afterwards. A missing file yields the defaults
        /// rather than an error.
        /// </summary>
        public static Oem Instance
        {
            get
            {
                if (sInstance == null)
                {
                    sInstance = new Oem(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Oem.cfg"));
                }
                return sInstance;
            }
        }

        public string OEM { get; set; } = "brilalix";
        public string ChannelsUrl { get; set; } = "";
        public string DesktopShortcutFileName { get; set; } = "BrilaLix.lnk";
        public BindingList<string> DeleteDesktopShortcutFileNames { get; set; } = new BindingList<string>();
        public bool IsShowUIDuringInstallationUninstallation { get; set; } = true;
        public bool IsOemWithGameManagerData { get; set; }
        public bool IsSendInstallationStats { get; set; }
        public bool IsLibraryShortcutToBeCreated { get; set; }
        public bool IsTagTextFilePresentForOem { get; set; }
        public bool IsNotifyChangesToParentWindow { get; set; }
        public bool IsAddMessagingSupport { get; set; }
        public bool IsRestoreDataFailureUpgradeFailure { get; set; }
        public bool IsRestoreAndSaveAndroidData { get; set; }
        public bool IsLookForPartnerFile { get; set; }
        public bool IsCreateControlPanelUninstallEntry { get; set; } = true;
        public bool IsDotnet3Point5Required { get; set; }

        public Oem(string cfgFile)
        {
            if (!File.Exists(cfgFile))
            {
                Logger.Info("No OEM file at {0}, using defaults", cfgFile);
                return;
            }
            foreach (string line in File.ReadAllLines(cfgFile))
            {
                int eq = line.IndexOf('=');
                if (line.TrimStart().StartsWith("#") || eq < 0)
                {
                    continue;
                }
                // The key lookup is exact and case-sensitive, so "oem=x" is logged as unknown
                // instead of setting OEM.
                PropertyInfo prop = GetType().GetProperty(line.Substring(0, eq).Trim());
                string value = line.Substring(eq + 1).Trim();
                if (prop == null)
                {
                    Logger.Info("Unknown OEM key in line {0}", line);
                }
                else if (prop.PropertyType == typeof(bool))
                {
                    // Only "1" or "true" in any letter case give true; any other value, "yes"
                    // included, sets false.
                    prop.SetValue(this, value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase));
                }
                else if (prop.PropertyType == typeof(string))
                {
                    prop.SetValue(this, value);
                }
                else
                {
                    // Every other property type is taken to be a BindingList<string>: "a.lnk,
                    // b.lnk,," becomes ["a.lnk", "b.lnk"]. Empty items are dropped before
                    // trimming.
                    prop.SetValue(this, new BindingList<string>(value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(s => s.Trim()).ToList()));
                }
            }
        }
    }
}
