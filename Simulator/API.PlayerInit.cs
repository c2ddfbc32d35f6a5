/*
 * Reports whether the app player has finished starting by asking its local frontend server which
 * activity was last displayed. The URL is built from urlPrefix and the port in regInfo. Only the
 * first element of the returned JSON array is read. A successful reply that names a launcher,
 * resolver or matching activity counts as ready.
 */
using System;
using System.Linq;
using System.Management;
using System.Windows.Forms;
using System.Diagnostics;
using Microsoft.Win32;
using System.Security.Principal;

namespace Simulator
{
    public partial class API
    {
        public bool CheckAppPlayerInitCompletely()
        {
            try
            {
                // Any download or parse failure, including an empty array at index 0, falls into
                // the catch and reads as not ready.
                string download_string = client.DownloadString(urlPrefix + regInfo.FrontendServerPort.ToString() + "/appdisplayed");
                dynamic json_object = Newtonsoft.Json.JsonConvert.DeserializeObject(download_string);
                string appInfo = json_object[0].success.ToString() + "   " + json_object[0].LastAppDisplayed.ToString();
                Trace.WriteLine(appInfo);
                if(json_object[0].success == true)
                {
                    // Matching is case-sensitive, which is why both "launcher" and "Launcher" are
                    // listed; for example, "com.example/.LauncherActivity" passes only on
                    // "Launcher".
                    if(json_object[0].LastAppDisplayed.ToString().Contains("xiake") || json_object[0].LastAppDisplayed.ToString().Contains("launcher")
                    || json_object[0].LastAppDisplayed.ToString().Contains("Launcher") || json_object[0].LastAppDisplayed.ToString().Contains("ResolverActivity"))
                    {
                        return true;
                    }
                }
                if(json_object[0].success == true && (json_object[0].LastAppDisplayed.ToString().Equals("com.launcher.john/.LauncherActivity")
                    || json_object[0].LastAppDisplayed.ToString().Equals("com.netease.androidlauncher.release/com.netease.androidlauncher.activity.EmptyActivity")))
                {
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
    }
}
