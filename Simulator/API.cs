/*
 * Drives a locally installed app player from the simulator. It starts the player's deploy,
 * uninstall and launcher executables under deployToolBasePath, and talks to the player's HTTP
 * service on localhost at the port read from RegistryInfo. Install and uninstall wait for their
 * tool to exit so that its exit code can be read, while the launch methods return the process
 * while it is still running. Volume and frontend-size calls post or fetch JSON whose first array
 * element carries a success flag, and the waiting variants repeat a failed call a bounded number
 * of times. An empty recorded version means the player is not installed, and the uninstall, launch
 * and frontend-size calls then return early.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Net;
using System.Text;
using System.IO;
using System.Threading;
using Newtonsoft.Json;
using Microsoft.Win32;

namespace Simulator
{
    public partial class API
    {
        private FrontendSize feSize;
        private RegistryInfo regInfo;
        private String deployToolBasePath;
        private String apiLogPath;
        private String urlPrefix;
        /// <summary>
        /// Every HTTP call here goes through this one WebClient. WebClient does not allow
        /// overlapping requests, so these methods should not run at the same time on one API
        /// instance.
        /// </summary>
        private WebClient client;    
        // How often a call that waits for the player's success is sent before it gives up, and the
        // pause between two tries.
        private const int MaxTries = 10;
        private const int RetryDelayMs = 300;

        public bool volumeSwitch;
        public bool keyboardSwitch;


        public FrontendSize FeSize
        {
            get
            {
                // Reading this property makes a web request and may block for up to MaxTries
                // tries while GetFrontendSize waits for the player to answer.
                GetFrontendSize();
                return this.feSize;
            }
            set
            {
                // Setting goes straight to SetFrontendSize, and nothing in this setter updates
                // feSize.
                SetFrontendSize(value);
            }
        }
        
        /// <summary>
        /// Only stores settings and builds the client; no process or request starts until a method
        /// is called. UTF-8 is set so that posted bodies and downloaded JSON are encoded and
        /// decoded as UTF-8.
        /// </summary>
        public API(RegistryInfo registerInfo,   String deployToolPath, String logPath)
        {
            this.regInfo = registerInfo;
            urlPrefix = "http://localhost:";
            deployToolBasePath = deployToolPath;
            apiLogPath = logPath;
            client = new WebClient();
            client.Encoding = System.Text.Encoding.UTF8;
        }

        /// <summary>
        /// Starts the executable without the shell, then either waits for it (PROCESS_BLOCK) or
        /// returns at once; either way the caller holds the returned Process. An empty cmdParam
        /// leaves Arguments unset.
        /// </summary>
        public Process RunCmd(String cmdFullName, String cmdParam, Block  b)
        {
            Process p = new Process();
            p.StartInfo.FileName = cmdFullName;
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.Verb = "runas";
            if( cmdParam != String.Empty)
            {
                p.StartInfo.Arguments = cmdParam;
            }
            try
            {
                p.Start();
            }
            catch
            {
                // A tool that could not start has no process to wait for or to read from.
                MessageBox.Show("RunCmd :can't find the BS command.exe file!!!");
                return null;
            }
            if(b == Block.PROCESS_BLOCK)
            {
                p.WaitForExit();
            }            
            return p;
        }

        /// <summary>
        /// The overloads without a Block argument always wait for the process to exit.
        /// </summary>
        public Process RunCmd(String cmdFullName)
        {
            return RunCmd(cmdFullName, String.Empty,  Block.PROCESS_BLOCK);
        }

        public Process RunCmd(String cmdFullName, String cmdParam)
        {
            return RunCmd(cmdFullName, cmdParam, Block.PROCESS_BLOCK);
        }

        public Process RunCmd(String cmdFullName, Block b)
        {
            return RunCmd(cmdFullName, String.Empty, b);
        }

        /// <summary>
        /// Sends a GET and discards both the response body and any failure, so a caller cannot tell
        /// whether the request reached the server.
        /// </summary>
        public void HitUrl(String url)
        {
            try
            {
                client.DownloadString(url);
            }
            catch
            {
            }
        }
        
        public bool httpUpload(String url, String jsonPairs)
        {
            return httpUpload(url, jsonPairs, String.Empty);
        }

        /// <summary>
        /// Posts jsonPairs as the body and reads the reply as a JSON array whose first element has
        /// a boolean success. When jsonNameReq is given and success is true, that named boolean is
        /// returned instead. For example, with success true and a field ready false, asking for
        /// "ready" yields false; with success false, the result is false without reading the field.
        /// Network errors, non-JSON replies and missing or non-boolean fields all yield false.
        /// </summary>
        public bool httpUpload(String url, String jsonPairs, String jsonNameReq)
        {
            String result;
            dynamic allInfo;

            try
            {
                result = client.UploadString(url, jsonPairs);
            }
            catch
            {
                return false;
            }
            try
            {
                allInfo = JsonConvert.DeserializeObject(result);
                if (jsonNameReq != String.Empty)
                {
                    if ((bool)allInfo[0]["success"])
                    {
                        return (bool)allInfo[0][jsonNameReq];
                    }
                }
                return (bool)allInfo[0]["success"];
            }
            catch
            {
                return false;
            }

        }

        public bool CheckSysEnv()
        {
            return true;
        }

        public Process InstallAppPlayer()
        {
            return InstallAppPlayer(Mode.SILENT);
        }

        public Process InstallAppPlayer(Mode isSilent)
        {
            if (!CheckSysEnv())
            {
                MessageBox.Show("Computer System  NOT Compatibility!", "Error", MessageBoxButtons.OK);
                return null;
            }
            Process p;
            // Install flags: a recorded version equal to the literal below adds "-r ", and silent
            // mode appends "-s". Both together give "-r -s", and neither gives an empty string,
            // which RunCmd passes on as no arguments.
            string cmdFullName = this.deployToolBasePath + "\\HD-DeployTool_KK_nt2_dt.exe";
            string param = "";
            if (regInfo.Version != String.Empty && regInfo.Version.Equals("2.2.27.5981"))
            {
                param = "-r ";
            }
            if (isSilent == Mode.SILENT)
            {
                param += "-s";
            }
            p = RunCmd(cmdFullName, param);
            // ExitCode is only valid because RunCmd waited for the process here; if Start failed
            // inside RunCmd, it has already said so and there is no exit code.
            if (p == null)
            {
                return null;
            }
            string result = p.ExitCode.ToString();
            // A nonzero exit code is only shown to the user; the process is still returned so the
            // caller can read the code itself.
            if (!result.Equals("0")) //install result != zero, error
            {
                MessageBox.Show("Install return failed!!!, ExitCode:  " + result, "Install", MessageBoxButtons.OK);
            }
            return p;
        }

        /// <summary>
        /// Unlike install, the parameterless overload runs the uninstaller interactively.
        /// </summary>
        public Process UninstallAppPlayer()
        {
            return UninstallAppPlayer(Mode.NORMAL);
        }

        public Process UninstallAppPlayer(Mode isSilent)
        {
            if (this.regInfo.Version == string.Empty)
            {
                Console.WriteLine("AppPlayer had been Uninstalled Already!!!");
                return null;
            }
            Process p;
            String BS_InstallDir = this.regInfo.InstallDir;
            // The install directory must equal the application base plus BS\ProgramFiles\ as an
            // exact string, so a missing trailing separator or different letter case counts as a
            // mismatch. This mismatch and a different version are only written to the console, and
            // the uninstaller still runs.
            String appLocation = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
            appLocation += "BS\\ProgramFiles\\";
            if (!appLocation.Equals(BS_InstallDir))
            {
                Console.WriteLine("App Directory: " + appLocation);
                Console.WriteLine("BS_InstallDir: " + BS_InstallDir);
                Console.WriteLine("Error: The Installed BS_SDK is NOT installed by current APP!!!");
            }
            if (!this.regInfo.Version.Equals("2.2.27.5981"))
            {
                Console.WriteLine("Error: The Installed AppPlayer Version does NOT match the UnInstaller version!!!");
            }
            string cmdFullName = this.deployToolBasePath + "\\ProgramFiles\\HD-DeployTool_Uninstaller.exe";
            if (isSilent == Mode.SILENT)
            {
                p = RunCmd(cmdFullName, "-s");
            }
            else
            {
                p = RunCmd(cmdFullName);

            }
            // Like the install path, this relies on RunCmd blocking; a failed start has shown its
            // message and returns null.
            if (p == null)
            {
                return null;
            }
            string result = p.ExitCode.ToString();
            // Only a zero exit code is logged; any other code is left for the caller to read from
            // the returned process.
            if (result.Equals("0"))
            {
                Console.WriteLine("AppPlayer 卸载成功!");
            }
            return p;
        }

        public Process LaunchAppPlayer()
        {
            return LaunchAppPlayer(Mode.SILENT);
        }

        /// <summary>
        /// Launching does not wait, so the returned process may still be running and have no exit
        /// code yet. Null means either no recorded version or a failed start.
        /// </summary>
        public Process LaunchAppPlayer(Mode isSilent)
        {
            if (this.regInfo.Version == string.Empty)
            {
                return null;
            }
            Process p;
            string cmdFullName = this.deployToolBasePath + "\\ProgramFiles\\HD-StartLauncher.exe";
            if (isSilent == Mode.SILENT)
            {
                p = RunCmd(cmdFullName, "-s", Block.PROCESS_NOT_BLOCK);
            }
            else
            {
                p = RunCmd(cmdFullName, Block.PROCESS_NOT_BLOCK);
            }
            return p;
        }

        public Process LaunchAppPlayerBackground()
        {
            return LaunchAppPlayerBackground(Mode.SILENT);
        }

        /// <summary>
        /// Works like LaunchAppPlayer but runs HD-RunApp, passing "-h" in silent mode.
        /// </summary>
        public Process LaunchAppPlayerBackground(Mode isSilent)
        {
            if (this.regInfo.Version == string.Empty)
            {
                return null;
            }
            Process p;
            string cmdFullName = this.deployToolBasePath + "\\ProgramFiles\\HD-RunApp.exe";
            if (isSilent == Mode.SILENT)
            {
                p = RunCmd(cmdFullName, "-h", Block.PROCESS_NOT_BLOCK);
            }
            else
            {
                p = RunCmd(cmdFullName, Block.PROCESS_NOT_BLOCK);
            }
            return p;
        }

        public void SetVolume(int volume)
        {
            // Blocks the caller until the player's web service reports success, for at most
            // MaxTries tries RetryDelayMs apart; a service that never answers leaves the volume
            // unset.
            int tries = 0;
            // Each failure increments tries before the comparison, so there are at most 10
            // DoSetVolume calls and 9 pauses, about 2.7 seconds of sleeping on top of the request
            // time.
            while (!DoSetVolume(volume) && ++tries < MaxTries)
            {
                Thread.Sleep(RetryDelayMs);
            }
        }

        public bool DoSetVolume(int volume)
        {
            // The volume is clamped to 0..65535 before sending, so 70000 is sent as vol=65535 and
            // -5 as vol=0.
            if (volume > 65535)
            {
                volume = 65535;
            }
            if (volume < 0)
            {
                volume = 0;
            }
            // The endpoint is the localhost prefix, the frontend port and /setvolume. The body is
            // a plain vol=N string, not JSON.
            String url = this.urlPrefix + this.regInfo.FrontendServerPort.ToString()+"/setvolume";
            String param = "vol=" + volume.ToString();
            String result;
            dynamic allInfo;
            bool isSuccess;
            try
            {
                result = client.UploadString(url, param);
                allInfo = JsonConvert.DeserializeObject(result);
                // Any failure in posting, parsing or reading success becomes false, which
                // SetVolume treats as a reason to try again.
                isSuccess = (bool)allInfo[0].success;
            }
            catch
            {
                isSuccess = false;
            }

            return isSuccess;
        }

        // -1 : error
        public int GetVolume()
        {
            int volume;
            String result;
            dynamic allInfo;
            try
            {
                // There is no retry here: a failed request, an unparsable reply or a false success
                // flag each give -1, and a caller cannot tell them apart.
                result = client.DownloadString(urlPrefix + regInfo.FrontendServerPort.ToString() + "/getvolume");
                allInfo = JsonConvert.DeserializeObject(result);
                if (allInfo[0].success == true)
                {
                    // The volume field is returned as the player sends it, without the 0..65535
                    // clamp used when setting.
                    volume = allInfo[0].volume;
                }
                else
                {
                    volume = -1;
                    
                }
            }
            catch
            {
                volume = -1;
            }

            return volume;
        }

        /// <summary>
        /// Reports no success or failure, so FeSize returns whatever feSize holds after the
        /// attempts, whether it was refreshed or not.
        /// </summary>
        public void GetFrontendSize()
        {
            if (this.regInfo.Version == string.Empty)
            {
                return;
            }
            // Same bounded retry as SetVolume; when it gives up, feSize stays zeroed. Skipped when
            // no version is recorded, since the player is then taken as not installed.
            int tries = 0;
            while (!DoGetFrontendSize() && ++tries < MaxTries)
            {
                Thread.Sleep(RetryDelayMs);
            }
        }
    }
}
