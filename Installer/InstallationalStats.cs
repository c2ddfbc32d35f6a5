/*
 * Posts install events as form fields to the ChannelsUrl stats endpoint, either on the calling
 * thread or queued to the thread pool. All public entry points end in the private overload, which
 * logs and swallows every error, so a failed report never stops an install. Only ReportFailure
 * checks the OEM's IsSendInstallationStats setting and carries a nonzero error code.
 */
using BrilaLix.hyperDroid.Common;
using System;
using System.Collections.Specialized;
using System.Threading;

namespace BrilaLix.hyperDroid.Installer
{
    /// <summary>
    /// Install events for the cloud's statistics: the install type, its status and error code.
    /// </summary>
    static class InstallationalStats
    {
        public static void SentInstallEventAsync(string installType, string status, InstallerProperties installerProperties)
        {
            // Returns at once. The post runs on a pool thread, which is a background thread, so
            // the process exiting first can cut it off.
            ThreadPool.QueueUserWorkItem(state => SendInstallEvent(installType, status, installerProperties));
        }

        public static void SendInstallEvent(string installType, string status, InstallerProperties installerProperties)
        {
            SendInstallEvent(installType, status, installerProperties, 0);
        }

        public static void ReportFailure(int errorCode, InstallerProperties installerProperties)
        {
            if (Oem.Instance.IsSendInstallationStats)
            {
                // The install type comes from the properties' recover and upgrade flags, and the
                // status is always FAILED.
                SendInstallEvent(InstallerUtils.InstallerUtils.GetInstallType(installerProperties),
                    InstallStatus.FAILED.ToString(), installerProperties, errorCode);
            }
        }

        private static void SendInstallEvent(string installType, string status, InstallerProperties installerProperties, int errorCode)
        {
            try
            {
                NameValueCollection data = new NameValueCollection();
                data["install_type"] = installType;
                data["status"] = status;
                data["error_code"] = errorCode.ToString();
                data["version"] = Strings.ProductVersion;
                data["oem"] = Oem.Instance.OEM;
                data["installer"] = installerProperties.InstallerExeName;
                Logger.Info("Sending install event {0} {1} {2}", installType, status, errorCode);
                HTTP.Client.Post(Strings.ChannelsUrl + "/stats/installerevent", data, null, false);
            }
            catch (Exception ex)
            {
                Logger.Error("Could not send the install event: {0}", ex.Message);
            }
        }
    }
}
