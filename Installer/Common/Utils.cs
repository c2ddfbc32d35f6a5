/*
 * Machine queries and process helpers shared by the installer: OS and GL detection, folder probes
 * and copies, screen and icon lookups, and reads of the product's HKLM key. RunCommand is the one
 * place external tools are run. RunNetsh and ReserveHTTPPorts build on it, and ReserveHTTPPorts
 * reads ports that the product key must already hold.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace BrilaLix.hyperDroid.Common
{
    public static class Utils
    {
        /// <summary>
        /// Names the Windows release ("XP", "VISTA", "7", "8", "8.1", "10"), its service pack number
        /// and "x64" or "x86". Returns false when the OS is not Windows NT.
        /// </summary>
        public static bool GetOSInfo(out string osName, out string servicePack, out string osArch)
        {
            OperatingSystem os = Environment.OSVersion;
            osArch = IsOs64Bit() ? "x64" : "x86";
            // "Service Pack 3" becomes "3", and an empty ServicePack string becomes "0".
            servicePack = os.ServicePack.Replace("Service Pack", "").Trim();
            if (servicePack.Length == 0)
            {
                servicePack = "0";
            }
            // This is set before the NT check, so a non-NT caller still gets the platform's name,
            // such as Win32Windows.
            osName = os.Platform.ToString();
            if (os.Platform != PlatformID.Win32NT)
            {
                return false;
            }
            Version v = os.Version;
            if (v.Major == 5)
            {
                osName = "XP";
            }
            else if (v.Major == 6)
            {
                // Minor versions 0 to 3 pick VISTA, 7, 8 or 8.1, and any higher minor clamps to
                // 8.1. Major 10 falls to the else branch and gives "10".
                osName = new[] { "VISTA", "7", "8", "8.1" }[Math.Min(v.Minor, 3)];
            }
            else
            {
                osName = v.Major.ToString();
            }
            return true;
        }

        public static bool IsOs64Bit()
        {
            return Environment.Is64BitOperatingSystem;
        }

        /// <summary>
        /// Runs the player's GL check tool from glLibDirectory; it prints Key=Value lines for the
        /// render mode it supports and exits 0 when it found one.
        /// </summary>
        public static bool CheckSupportedGlRenderMode(out int glMode, out string glVendor, out string glRenderer,
            out string glVersion, string glLibDirectory)
        {
            // These defaults keep the out values usable even when the tool can't start or prints
            // nothing.
            glMode = -1;
            glVendor = glRenderer = glVersion = "";
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo(Path.Combine(glLibDirectory, "HD-GLCheck.exe"));
                psi.UseShellExecute = false;
                psi.RedirectStandardOutput = true;
                psi.CreateNoWindow = true;
                using (Process p = Process.Start(psi))
                {
                    string line;
                    while ((line = p.StandardOutput.ReadLine()) != null)
                    {
                        int eq = line.IndexOf('=');
                        // Only the first '=' splits the line. "GlRenderMode=" with nothing after
                        // it makes int.Parse throw, which the catch turns into false.
                        string value = eq < 0 ? "" : line.Substring(eq + 1).Trim();
                        if (line.StartsWith("GlRenderMode=")) glMode = int.Parse(value);
                        else if (line.StartsWith("GlVendor=")) glVendor = value;
                        else if (line.StartsWith("GlRenderer=")) glRenderer = value;
                        else if (line.StartsWith("GlVersion=")) glVersion = value;
                    }
                    // Output is read to its end before waiting, so a full pipe can't stall the
                    // tool. Success needs both a zero exit code and a parsed mode of 0 or more.
                    p.WaitForExit();
                    Logger.Info("GL check exit code {0}, mode {1}, {2} {3} {4}", p.ExitCode, glMode, glVendor, glRenderer, glVersion);
                    return p.ExitCode == 0 && glMode >= 0;
                }
            }
            catch (Exception ex)
            {
                Logger.Error("GL check failed: {0}", ex.ToString());
                return false;
            }
        }

        public static bool CheckWritePermissionForFolder(string folder)
        {
            try
            {
                // A random name avoids clashing with an existing file. Writing and then deleting
                // the file tests access directly instead of reading ACLs.
                string probe = Path.Combine(folder, Path.GetRandomFileName());
                File.WriteAllText(probe, "");
                File.Delete(probe);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("No write permission for {0}: {1}", folder, ex.Message);
                return false;
            }
        }

        public static void CopyRecursive(string srcDir, string dstDir)
        {
            Directory.CreateDirectory(dstDir);
            foreach (string file in Directory.GetFiles(srcDir))
            {
                // Existing files in dstDir are overwritten, and files found only in dstDir are
                // left alone. The recursion follows subfolders to any depth.
                File.Copy(file, Path.Combine(dstDir, Path.GetFileName(file)), true);
            }
            foreach (string dir in Directory.GetDirectories(srcDir))
            {
                CopyRecursive(dir, Path.Combine(dstDir, Path.GetFileName(dir)));
            }
        }

        public static Icon GetApplicationIcon()
        {
            return Icon.ExtractAssociatedIcon(Application.ExecutablePath);
        }

        public static int GetSystemHeight()
        {
            return Screen.PrimaryScreen.Bounds.Height;
        }

        public static bool IsBrilaLixInstalled()
        {
            // The product counts as installed when its key exists and holds a nonempty Version
            // value.
            return !string.IsNullOrEmpty(GetProductRegistryValue("Version"));
        }

        public static string GetUserDataDir()
        {
            return GetProductRegistryValue("DataDir");
        }

        public static string GetProductRegistryValue(string name)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Strings.RegBasePath))
            {
                // Returns null when the key is missing. Convert.ToString turns a missing value
                // into an empty string and a DWORD into its decimal text.
                return key == null ? null : Convert.ToString(key.GetValue(name));
            }
        }

        /// <summary>
        /// Reserves the product's HTTP ports (frontend and agent, as the registry holds them) for
        /// every user, so the player's services can listen without admin rights.
        /// </summary>
        public static bool ReserveHTTPPorts()
        {
            foreach (string name in new[] { "FrontendServerPort", "AgentServerPort" })
            {
                string url = string.Format("http://127.0.0.1:{0}/", GetProductRegistryValue(name));
                // An existing reservation is deleted first, with its result ignored, so a rerun
                // replaces the reservation rather than failing. The first add that fails stops the
                // loop, which can leave the agent port unreserved.
                RunNetsh("http delete urlacl url=" + url);
                if (RunNetsh("http add urlacl url=" + url + " user=Everyone") != 0)
                {
                    Logger.Error("Could not reserve {0}", url);
                    return false;
                }
            }
            return true;
        }

        private static int RunNetsh(string args)
        {
            return RunCommand("netsh.exe", args);
        }

        /// <summary>
        /// Runs a tool without a window, waits for it and logs its output and exit code.
        /// </summary>
        public static int RunCommand(string exe, string args)
        {
            ProcessStartInfo psi = new ProcessStartInfo(exe, args);
            psi.UseShellExecute = false;
            psi.CreateNoWindow = true;
            psi.RedirectStandardOutput = true;
            using (Process p = Process.Start(psi))
            {
                // ReadToEnd before WaitForExit avoids a deadlock when the tool fills the output
                // pipe. Standard error is not redirected and is not logged.
                string output = p.StandardOutput.ReadToEnd().Trim();
                p.WaitForExit();
                Logger.Info("{0} {1} returned {2} {3}", exe, args, p.ExitCode, output);
                return p.ExitCode;
            }
        }
    }
}
