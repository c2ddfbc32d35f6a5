/*
 * Lets the host talk to two local services, a frontend and an agent, over HTTP, and start helper
 * programs that install and launch apps. Each HTTP method builds its URL from urlPrefix, a port
 * from regInfo and a path, then sends it through the shared client. DownloadString sends a GET and
 * UploadString sends a POST with a form-style body. Every failure is swallowed: queries return
 * null or false, and commands do nothing. Install and launch instead run an executable under
 * deployToolBasePath through RunCmd and return the Process it gives back.
 */
using System;
using System.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Simulator
{
    public partial class API
    {
        /* 功能:获取最近一个最上层应用的包名
         * 返回值:yes String 最近一个最上层应用的包名
         *        no  null
         */
        public string GetLatestDisplayedApp()
        {
            String result;

            try
            {
                string url = urlPrefix + regInfo.FrontendServerPort.ToString() + "/appdisplayed";
                string jsonString = client.DownloadString(url);
               
                dynamic msg = JsonConvert.DeserializeObject(jsonString);

                // The reply is read as a JSON array and only its first element is used. If success
                // is not true, or the request, parsing or field access throws, the result is null.
                if (msg[0].success == true)
                {
                    // The explicit string cast turns the dynamic JSON value into a plain string
                    // before it is stored.
                    result = (string)(msg[0].LastAppDisplayed);
                }
                else
                {
                    result = null;
                }
            }
            catch
            {
                result = null;
            }

            return result;
        }

        /* 功能:获取按键映射当前状态
         * 返回值:true  开启
         *       false 关闭
         */
        public bool GetKeyMapState()
        {
            bool result;

            try
            {
                string url = urlPrefix + regInfo.FrontendServerPort.ToString() + "/getcurrentkeymappingstatus";
                string jsonString = client.DownloadString(url);

                dynamic msg = JsonConvert.DeserializeObject(jsonString);
                // Unlike the appdisplayed and ping replies, this reply is read as a single JSON
                // object rather than an array.
                if (msg.success == true)
                {
                    // The cast throws if keymapping is missing or is not a boolean, and the catch
                    // turns that into false. So false means either that mapping is off or that its
                    // state could not be read.
                    result = (bool)msg.keymapping;
                }
                else
                {
                    result = false;
                }
            }
            catch
            {
                result = false;
            }

            return result;
        }

        /* 功能:设置按键映射开关
         * 参数类型:bool
         * true  开启按键映射
         * false 关闭按键映射
         */
        public void SetKeyMapState(bool b)
        {
            string url = urlPrefix + regInfo.FrontendServerPort.ToString() + "/setkeymappingstate";
            // bool.ToString gives "True" or "False" with a capital letter, so SetKeyMapState(true)
            // posts "keymapping=True".
            string data = "keymapping=" + b.ToString();

            try
            {
                // Errors are discarded, so callers cannot tell whether the state changed.
                // GetKeyMapState can be used to read it back.
                client.UploadString(url, data);
            }
            catch
            { }
        }

        /* 功能:启动按键映射配置工具
         * 其中会读取当前应用的按键映射配置并刷新按键映射对话框
         * 该功能被触发时会临时关闭按键映射,在按键映射对话框退出后恢复
         */
        public void LaunchKeyMapTool()
        {
            try
            {
                string url = urlPrefix + regInfo.FrontendServerPort.ToString() + "/keymap";

                // The reply body is ignored; sending the request is the whole command.
                client.DownloadString(url);
            }
            catch
            { }
        }

        /* 功能:刷新最近使用的应用的按键映射配置,主要用于下载配置推送安装后,对按键映射进行刷新
         * 在安装已推送过按键映射的应用后要刷新一下才能读到上次的配置
         */
        public void RefreshAppKeymapCfg()
        {
            try
            {
                string url = urlPrefix + regInfo.FrontendServerPort.ToString() + "/refreshkeymap";

                // As with the keymap call, only the request matters and any error is dropped.
                client.DownloadString(url);
            }
            catch
            { }
        }

        /* 功能:检查Agent是否在vm中运行
         * 返回值:true  Agent活着
         *        false Agent挂了
         */
        public bool IsAgentRunning()
        {
            // This ping goes to the agent port, while IsFrontendRunning pings the frontend port.
            string url = urlPrefix + regInfo.AgentServerPort.ToString() + "/ping";
            bool result;

            try
            {
         
                string jsonString = client.DownloadString(url);
                dynamic msg = JsonConvert.DeserializeObject(jsonString);
                // A missing or non-boolean success field throws, and the catch reports that as not
                // running, the same as a failed connection.
                result = (bool)(msg[0].success);
            }
            catch
            {
                result = false;
            }

            return result;
        }

        /* 功能:检查前端服务是否运行
         * 返回值:true  前端服务正常运行
         *        false 前端服务挂了
         */
        public bool IsFrontendRunning()
        {
            bool result;
            string url = urlPrefix + regInfo.FrontendServerPort.ToString() + "/ping";
 
            try
            {
                string jsonString = client.DownloadString(url);
                dynamic msg = JsonConvert.DeserializeObject(jsonString);
                result = (bool)(msg[0].success);
            }
            catch
            {
                result = false;
            }

            return result;
        }

        /* 功能:控制setting精英模式的缩放
         * 参数类型:String
         * 参数1 inOut: "in" 放大 "out" 缩小
         * 参数2 x: 放大的 由TouchX转换来的坐标
         * 参数3 y: 放大的 由TouchY转换来的坐标
         */
        public void Zoom(string inOut, string x, string y)
        {
            string url = urlPrefix + regInfo.FrontendServerPort.ToString() + "/zoom";
            // The values are joined as given. For example, Zoom("in", "100", "200") posts
            // "direction=in&x=100&y=200".
            string data = "direction=" + inOut + "&x=" + x + "&y=" + y;

            try
            {
                client.UploadString(url, data);
            }
            catch
            {
            }
        }

        /* 功能:清除应用数据
         * 参数类型:String
         * 参数1 appPkgName: 应用的包名
         * 示例: 传入"com.android.gallery3d"就会执行clearappdata命令将相册的所有数据清除
         */
        public void ClearAppData(string appPkgName)
        {
            // Clearing data goes to the agent service rather than the frontend.
            // ClearAppData("com.android.gallery3d") posts "package=com.android.gallery3d".
            string url = urlPrefix + regInfo.AgentServerPort.ToString() + "/clearappdata";
            string data = "package=" + appPkgName;
 
            try
            {
                client.UploadString(url, data);
            }
            catch
            {}
        }

        /* 功能:安装应用
         * 参数类型:String
         * 参数1 apkName: 应用的路径名
         *       当前支持的apk文件存储目录位置 yg分区 windows\temp目录 
         * 返回:安装应用的Process对象 
         * 可操作性:需要返回Process对象监测应用是否安装完
         * 示例:安装一个安装路径在yg分区,应用名为test.apk的应用,传入"Y:\\test.apk"
         */
        public Process InstallApp(string apkName)
        {
            // The default install mode is non-blocking, while the two-argument LaunchApp defaults
            // to blocking.
            return InstallApp(apkName, Block.PROCESS_NOT_BLOCK);
        }

        /* 功能:安装应用
        * 参数类型:String Block
        * 参数1 apkName: 应用的路径名
        * 参数2 b 进程阻塞 PROCESS_NOT_BLOCK:该进程不阻塞当前进程
        *                 PROCESS_BLOCK:该进程阻塞当前进程
        *       当前支持的apk文件存储目录位置 yg分区 windows\temp目录 
        * 返回:安装应用的进程对象 
        * 可操作性:需要返回Process对象监测应用是否安装完
        * 示例:安装一个安装路径在yg分区,应用名为test.apk的应用,传入"Y:\\test.apk"
        */
        public Process InstallApp(string apkName,Block b)
        {
            string path = deployToolBasePath + "\\ProgramFiles\\HD-ApkHandler.exe";
 
            // The path is quoted, so an apk path containing spaces stays one argument for
            // HD-ApkHandler.
            String ArgList = "\"" + apkName + "\" silent";
 
            // The Block value is passed straight through to RunCmd, which decides whether to wait
            // for the installer.
            return RunCmd(path, ArgList, b);
        }

        /* 功能:启动应用
         * 参数类型:String
         * 参数1 appPkgName: 应用的包名
         * 参数2 appActivityName: 应用的初始Activity名,一般可认为打开的第一个界面的activity名
         * 返回:启动应用的Process对象 
         * 可操作性:需要返回Process对象监测应用是否启动完成
         * 示例:启动一个相册应用,传入"com.android.gallery3d","com.android.gallery3d.app.GalleryActivity"
         */
        public Process LaunchApp(string appPkgName, string appActivityName)
        {
            // PROCESS_BLOCK is the default here, the opposite of the InstallApp overload.
            return LaunchApp(appPkgName, appActivityName, Block.PROCESS_BLOCK);
        }

        /* 功能:启动应用
        * 参数类型:String
        * 参数1 appPkgName: 应用的包名
        * 参数2 appActivityName: 应用的初始Activity名,一般可认为打开的第一个界面的activity名
        * 参数3 b 进程阻塞 PROCESS_NOT_BLOCK:该进程不阻塞当前进程
        *                 PROCESS_BLOCK:该进程阻塞当前进程
        * 返回:启动应用的Process对象 
        * 可操作性:需要返回Process对象监测应用是否启动完成
        * 示例:启动一个相册应用,传入"com.android.gallery3d","com.android.gallery3d.app.GalleryActivity"
        */
        public Process LaunchApp(string appPkgName, string appActivityName, Block b)
        {
            String path = deployToolBasePath + "\\ProgramFiles\\HD-RunApp.exe";

            // For the gallery example the arguments become "-p com.android.gallery3d -a
            // com.android.gallery3d.app.GalleryActivity -nl". Unlike the apk path, the names are
            // not quoted.
            String ArgList = "-p " + appPkgName + " -a " + appActivityName + " -nl";

            return RunCmd(path, ArgList, b);
        }
    }
}
