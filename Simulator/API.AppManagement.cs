/*
 * Sends three app-management requests to the agent server as POST form strings at urlPrefix plus
 * the agent port, parses each JSON reply with Newtonsoft.Json as a dynamic object, and reduces it
 * to a bool. Any exception, from the request or from reading the reply, returns false, so callers
 * cannot tell a transport error from a negative answer.
 */
using Newtonsoft.Json;
namespace Simulator
{
    public partial class API
    {
        //检查app是否已经安装
        public bool isAppInstalled(string appPkgName)
        {
            try
            {
                string jsonStr = client.UploadString(urlPrefix + regInfo.AgentServerPort + "/isappinstalled", "package=" + appPkgName);
                dynamic json = JsonConvert.DeserializeObject(jsonStr);
                // Both success and installed must be true to report the app as installed.
                if (json.success == true && json.installed == true)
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

        //卸载app
        public bool UninstallApp(string appPkgName) {
            string url = urlPrefix + regInfo.AgentServerPort + "/uninstall";
            string param = "package=" + appPkgName + "&nolookup=1";
            try
            {
                string jsonStr = client.UploadString(url, param);
                dynamic json = JsonConvert.DeserializeObject(jsonStr);
                // The reply is read as an array whose first element carries success, and only that
                // flag being false is a reported failure.
                if (json[0].success == false)
                {
                    return false;
                }
            }
            catch {
                return false;
            }
            return true;
        }


        //结束app
        public bool StopApp(string appPkgName) {
            string url = urlPrefix + regInfo.AgentServerPort + "/StopApp";
            // This endpoint takes the package name under the key pkg, unlike the package key of
            // the other two calls.
            string param = "pkg=" + appPkgName;
            try
            {
                string jsonStr = client.UploadString(url, param);
                dynamic json = JsonConvert.DeserializeObject(jsonStr);
                if (json[0].success == false)
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

    }

}
