using System;
using Microsoft.Win32;

namespace Simulator
{
    /// <summary>
    /// The app player's install record, as its installer writes it under HKLM. Every property reads
    /// the registry again, so an install or uninstall done while the program runs is seen.
    /// </summary>
    public class RegistryInfo
    {
        public const string RegBasePath = @"SOFTWARE\BrilaLix\hyperDroid";

        public string Version { get { return Convert.ToString(ReadValue("Version")); } }

        public string InstallDir { get { return Convert.ToString(ReadValue("InstallDir")); } }

        public int FrontendServerPort { get { return Convert.ToInt32(ReadValue("FrontendServerPort")); } }

        public int AgentServerPort { get { return Convert.ToInt32(ReadValue("AgentServerPort")); } }

        private static object ReadValue(string name)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RegBasePath))
            {
                return key == null ? null : key.GetValue(name);
            }
        }
    }
}
