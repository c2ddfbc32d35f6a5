/*
 * Downloads the installed-app list from the agent server and refills the caller's list with each
 * entry's package, version and app name, also writing each entry to trace output. Download and
 * parse failures are both swallowed, so the list can come back empty or partly filled.
 */
using System.Collections.Generic;
using System.Net;
using System.Management;
using System.Diagnostics;
using Newtonsoft.Json;

namespace Simulator
{
    public partial class API
    {
        public void QueryInstalledAppList(List<AppInfo> info)
        {
            // Cleared before the request, so a failed call leaves the list empty rather than
            // stale.
            info.Clear();

            try
            {
                // The port number goes straight after urlPrefix, followed by the path.
                string jsonString =
                    client.DownloadString(
                        urlPrefix + regInfo.AgentServerPort.ToString() + "/getapplist");

                try
                {
                    // Expects a JSON array whose elements have package, version and appname
                    // fields. A missing field or non-array input throws and is caught below,
                    // keeping any entries already added.
                    dynamic apps = JsonConvert.DeserializeObject(jsonString);

                    for (int i = 0; i < apps.Count; ++i)
                    {
                        string s =
                            apps[i].package.ToString() + "    " +
                            apps[i].version.ToString() + "    " +
                            apps[i].appname.ToString();

                        Trace.WriteLine(s);

                        Trace.WriteLine("\n\n");

                        // Constructor arguments are passed in the order package, version, appname.
                        info.Add(
                            new AppInfo(
                                apps[i].package.ToString(),
                                apps[i].version.ToString(),
                                apps[i].appname.ToString()));
                    }
                }
                catch
                {
                }
            }
            catch
            {
            }
        }
    }
}
