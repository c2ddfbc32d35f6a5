using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace BrilaLix.hyperDroid.Common
{
    public static class Locale
    {
        /// <summary>
        /// The installer's texts, from the key=value file i18n.&lt;culture&gt;.txt in the Locales
        /// folder, falling back to the language alone and then to en-US.
        /// </summary>
        public static class Strings
        {
            private static Dictionary<string, string> sStrings;

            public static Dictionary<string, string> InitLocalization(string localesDir)
            {
                string culture = CultureInfo.CurrentUICulture.Name;
                sStrings = new Dictionary<string, string>();
                foreach (string name in new[] { culture, culture.Split('-')[0], "en-US" })
                {
                    string file = Path.Combine(localesDir, "i18n." + name + ".txt");
                    if (name.Length > 0 && File.Exists(file))
                    {
                        Logger.Info("Loading locale file {0}", file);
                        foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
                        {
                            int eq = line.IndexOf('=');
                            if (eq > 0)
                            {
                                sStrings[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                            }
                        }
                        break;
                    }
                }
                return sStrings;
            }

            /// <summary>
            /// Loads the texts beside the installer on first use; an unknown key comes back as is.
            /// </summary>
            public static string GetLocalizedString(string key)
            {
                if (sStrings == null)
                {
                    InitLocalization(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"ProgramData\Locales"));
                }
                string value;
                return sStrings.TryGetValue(key, out value) ? value : key;
            }
        }
    }
}
