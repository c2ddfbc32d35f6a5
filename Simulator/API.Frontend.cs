/*
 * Drives a frontend server over HTTP at urlPrefix plus the port from regInfo, to read and change
 * the frontend window's size and visibility, navigate it, shake it or close it. The query and
 * resize calls parse the reply as a JSON array and check the success flag of its first element.
 * DoGetFrontendSize keeps its result in the shared feSize field. SetFrontendSize retries
 * DoSetFrontendSize with a pause between tries. GenerateLogs starts an external log collector
 * instead of calling the server.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using Newtonsoft.Json;

namespace Simulator
{
    public partial class API
    {
        /// <summary>
        /// Returns true only when the first reply element reports success, and fills feSize from
        /// it; a failed reply or any exception sets all four fields to zero, so feSize holds no
        /// values from an earlier call.
        /// </summary>
        public bool DoGetFrontendSize()
        {
            try
            {
                String urlStr = 
                    urlPrefix + regInfo.FrontendServerPort.ToString()+"/getfesize";

                string recvBuffer = this.client.DownloadString(urlStr);

                dynamic destData = Newtonsoft.Json.JsonConvert.DeserializeObject(recvBuffer);

                if (destData[0].success == true)
                {
                    this.feSize.Width = destData[0].Width;
                    this.feSize.Height = destData[0].Height;
                    // Only the client sizes are cast to int explicitly; Width and Height are
                    // converted from the dynamic values at runtime.
                    this.feSize.ClientWidth = (int)destData[0].ClientWidth;
                    this.feSize.ClientHeight = (int)destData[0].ClientHeight;

                    return true;
                }
                else
                {
                    this.feSize.Width =
                        this.feSize.Height =
                        this.feSize.ClientWidth =
                        this.feSize.ClientHeight = 0;

                    Trace.WriteLine("======================read the FrontSize,the Server response,but operation Failed!!!");

                    return false;
                }
            }
            catch (Exception)
            {
                this.feSize.Width =
                    this.feSize.Height =
                    this.feSize.ClientWidth =
                    this.feSize.ClientHeight = 0;

                Trace.WriteLine("read the FrontendSize Server not response");

                return false;
            }
        }

        public void GoHome()
        {
            String urlStr = this.urlPrefix + regInfo.FrontendServerPort.ToString() + "/gohome";

            this.HitUrl(urlStr);
        }

        public void GoBack()
        {
            String urlStr = this.urlPrefix + regInfo.FrontendServerPort.ToString() + "/goback";

            this.HitUrl(urlStr);
        }

        public void ShakeGuest()
        {
            this.ShakeGuest(1);
        }

        /// <summary>
        /// Caps the duration at 10, so 25 is sent as 10; zero and negative values are sent
        /// unchanged, and any error from the post is discarded.
        /// </summary>
        public void ShakeGuest(int second)
        {
            const int upperbound = 10;

            if (second > upperbound)
                second = upperbound;

            String urlStr = this.urlPrefix + regInfo.FrontendServerPort.ToString() + "/"
                + System.Uri.EscapeUriString("shake");

            String data = "time=" + second.ToString();

            try
            {
                this.client.UploadString(urlStr, data);
            }
            catch
            {

            }
        }

        public void CloseFrontend()
        {
            String urlStr = this.urlPrefix + regInfo.FrontendServerPort.ToString() + "/closescreen";

            this.HitUrl(urlStr);
        }


        public void ShowFrontend()
        {
            this.SetFrontendVisibility(true);
        }


        public void HideFrontend()
        {
            this.SetFrontendVisibility(false);
        }

        public void SetFrontendVisibility(bool en)
        {
            String urlStr = this.urlPrefix + regInfo.FrontendServerPort.ToString() + "/"
                + System.Uri.EscapeUriString("setfrontendvisibility");

            // bool.ToString yields "True" or "False", so the body is "visible=True" or
            // "visible=False".
            String data = "visible=" + en.ToString();

            try
            {
                string recvBuffer = this.client.UploadString(urlStr, data);

                Trace.WriteLine(recvBuffer.ToString());

                dynamic destData = Newtonsoft.Json.JsonConvert.DeserializeObject(recvBuffer);

                string ret = "SetFrontendVisibility return :" + destData[0].success.ToString();

                Trace.WriteLine(ret);
            }
            catch
            {
                // Shown for any failure in the try block, including a reply that cannot be parsed,
                // not only a refused connection.
                MessageBox.Show("API Server NOT Connected", "",
                    MessageBoxButtons.OK);
            }            
        }


        public void SetFrontendSize(FrontendSize value)
        {
            // Nothing is sent while regInfo.Version is empty.
            if (regInfo.Version == String.Empty) { return; }

            // Tried as SetVolume is, at most MaxTries times.
            int tries = 0;
            // The first call runs before tries is incremented; if MaxTries were 3, a failing call
            // runs three times with two sleeps, and a value of 0 or 1 still allows one call.
            while (!this.DoSetFrontendSize(value) && ++tries < MaxTries)
            {
                Thread.Sleep(RetryDelayMs);
            }
        }

        public bool DoSetFrontendSize(FrontendSize value)
        {
            String urlStr = urlPrefix + regInfo.FrontendServerPort.ToString()
                + "/resizewindow";

            // Only the client dimensions are sent, for example "x=800&y=600"; Width and Height of
            // value are ignored.
            String data = "x=" + value.ClientWidth.ToString()
                + "&y=" + value.ClientHeight.ToString();

            try
            {
                string recvBuffer = this.client.UploadString(urlStr, data);

                dynamic destData = Newtonsoft.Json.JsonConvert.DeserializeObject(recvBuffer);

                // A missing or non-bool success value makes this cast throw, which the catch turns
                // into false.
                return (bool)destData[0].success;
            }
            catch
            {
                return false;
            }
        }

        public void DefaultFrontendSize()
        {
            // Uses the same resize endpoint as DoSetFrontendSize but sends no x or y values.
            this.HitUrl(this.urlPrefix + regInfo.FrontendServerPort.ToString()
                + "/resizewindow");
        }

        public void GenerateLogs()
        {
            String cmdPath = deployToolBasePath + @"\ProgramFiles\HD-logCollector.exe";
            String parameter = "-d " + apiLogPath;

            // Starts the collector without waiting for it to finish, so the logs may not exist yet
            // when this returns.
            this.RunCmd(cmdPath, parameter, Block.PROCESS_NOT_BLOCK);
        }
    }
}
