/*
 * Writes everything the installed product reads from the registry: the install record under
 * Strings.RegBasePath, including two loopback ports found free at install time, plus the .apk file
 * association and a machine-wide logon autorun. The constructor's properties feed the association
 * and the autorun, while CreateRegistry uses the properties it is passed. All three methods log
 * their errors instead of throwing.
 */
using BrilaLix.hyperDroid.Common;
using Microsoft.Win32;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace BrilaLix.hyperDroid.Installer
{
    /// <summary>
    /// Writes the product's registry: its install record under Strings.RegBasePath, the apk file
    /// association and the game manager's autorun.
    /// </summary>
    class CreateBrilalixRegistry
    {
        private InstallerProperties installerProperties;

        public CreateBrilalixRegistry(InstallerProperties installerProperties)
        {
            this.installerProperties = installerProperties;
        }

        // The first port from start on that nothing on this machine listens to.
        private static int FreePort(int start)
        {
            // Binds and releases a loopback listener on each port in turn; the first bind that
            // succeeds gives the result. Example: if 2881 is taken and 2882 is free,
            // FreePort(2881) returns 2882.
            for (int port = start; ; port++)
            {
                try
                {
                    TcpListener listener = new TcpListener(IPAddress.Loopback, port);
                    listener.Start();
                    listener.Stop();
                    return port;
                }
                catch (SocketException)
                {
                }
            }
        }

        public bool CreateRegistry(InstallerProperties installerProperties)
        {
            try
            {
                // The log folder is recorded in the registry before it exists. It is created only
                // after the key has been written successfully.
                string logDir = Path.Combine(installerProperties.DataDir, "Logs");
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Strings.RegBasePath))
                {
                    key.SetValue("Version", Strings.ProductVersion);
                    key.SetValue("InstallDir", installerProperties.InstallDir);
                    key.SetValue("DataDir", installerProperties.DataDir);
                    key.SetValue("LogDir", logDir);
                    // The agent search starts one past the frontend port, so the two never
                    // coincide: a frontend port of 2881 starts the agent search at 2882.
                    int frontendPort = FreePort(2881);
                    key.SetValue("FrontendServerPort", frontendPort);
                    key.SetValue("AgentServerPort", FreePort(frontendPort + 1));
                    // The GL values must be set on the properties before this runs. Null GL
                    // strings are stored as empty text, and the bools as DWORD 1 or 0.
                    key.SetValue("GlMode", installerProperties.GlMode);
                    key.SetValue("GlRenderMode", installerProperties.GlRenderMode);
                    key.SetValue("GlRenderer", installerProperties.GlRenderer ?? "");
                    key.SetValue("GlVendor", installerProperties.GlVendor ?? "");
                    key.SetValue("GlVersion", installerProperties.GlVersion ?? "");
                    key.SetValue("AppComm", installerProperties.AppComm ? 1 : 0);
                    key.SetValue("AppStoreAccess", installerProperties.AppStoreAccess ? 1 : 0);
                    BSData.RestoreCaCodePCodeNCaSelector(key);
                }
                Directory.CreateDirectory(logDir);
                Logger.Info("Created registry {0}", Strings.RegBasePath);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("Creating the registry failed: {0}", ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Opens .apk files with the player's apk handler.
        /// </summary>
        public void SetApkHandlerOpenWithRegistry()
        {
            try
            {
                // The association takes two writes: the .apk key names the ProgID, and the
                // ProgID's open command passes the clicked file as %1 to HD-ApkHandler.exe. Both
                // are quoted so that paths with spaces survive.
                using (RegistryKey ext = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Classes\.apk"))
                {
                    ext.SetValue("", "BrilaLix.Apk");
                }
                using (RegistryKey command = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Classes\BrilaLix.Apk\shell\open\command"))
                {
                    command.SetValue("", string.Format("\"{0}\" \"%1\"", Path.Combine(installerProperties.InstallDir, "HD-ApkHandler.exe")));
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Apk association failed: {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Starts the game manager when the user logs on.
        /// </summary>
        public void SetAutorunReg()
        {
            try
            {
                using (RegistryKey run = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run"))
                {
                    // The HKLM Run key starts the game manager for every user at logon. The path
                    // is quoted so that spaces in GameManagerDir work.
                    run.SetValue("BrilaLixGameManager", string.Format("\"{0}\"", Path.Combine(installerProperties.GameManagerDir, "BrilaLix.exe")));
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Autorun registry failed: {0}", ex.ToString());
            }
        }
    }
}
