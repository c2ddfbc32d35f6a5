using System;
using System.Management;
using System.Text.RegularExpressions;

namespace BrilaLix.hyperDroid.Common
{
    public static class Device
    {
        public static class Profile
        {
            /// <summary>
            /// Runs a WMI query of the form "Select Property from Class" and returns that property of
            /// the first instance, or "" when there is none.
            /// </summary>
            public static string GetSysInfo(string wmiQuery)
            {
                string property = Regex.Match(wmiQuery, @"select\s+(\w+)\s+from", RegexOptions.IgnoreCase).Groups[1].Value;
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(wmiQuery))
                {
                    foreach (ManagementBaseObject item in searcher.Get())
                    {
                        return Convert.ToString(item[property]);
                    }
                }
                return "";
            }
        }
    }
}
