/*
 * Holds an app's package, version and name as three public, mutable string fields.
 */
namespace Simulator
{
    public class AppInfo
    {
        public string package;   // 包名
        public string version;   // 版本号
        public string appname;   //应用名称

        /// <summary>
        /// Stores arguments unchanged; null or empty values are kept as given.
        /// </summary>
        public AppInfo(string pkg, string ver, string name)
        {
            this.package = pkg;
            this.version = ver;
            this.appname = name;
        }
    }
}
