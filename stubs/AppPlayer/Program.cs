// Stand-in for the app player host program that the Simulator's API drives: its tools (HD-StartLauncher,
// HD-RunApp, HD-ApkHandler, HD-logCollector, HD-DeployTool_Uninstaller, HD-QuitMultiInstance) and the player
// itself, whose frontend and agent HTTP services (ports FrontendServerPort / AgentServerPort of HKLM
// SOFTWARE\BrilaLix\hyperDroid) answer from state kept in memory. Also stands in for the renderer probe
// HD-GLCheck and for the Windows shell's taskbar pinning (HD-TaskbarPin), both run by the installer.
// One exe: the tool it acts as is its own file name; the player is this exe re-started with "--player".
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;

namespace AppPlayer
{
    static class Program
    {
        const string Key = @"SOFTWARE\BrilaLix\hyperDroid";
        static readonly string Exe = Assembly.GetEntryAssembly().Location.Replace('\\', '/');

        static object Reg(string name)
        {
            using (RegistryKey k = Registry.LocalMachine.OpenSubKey(Key))
            {
                return k?.GetValue(name);
            }
        }

        // A plain synchronous HTTP exchange with the player: HttpWebRequest's worker threads can hold up Mono's exit.
        static string Http(bool agent, string path, string body = null)
        {
            int port = Convert.ToInt32(Reg(agent ? "AgentServerPort" : "FrontendServerPort"));
            using (var c = new TcpClient("127.0.0.1", port) { ReceiveTimeout = 10000 })
            {
                using (NetworkStream s = c.GetStream())
                {
                    Player.Write(s, (body == null ? "GET /" : "POST /") + path + " HTTP/1.1\r\nHost: 127.0.0.1\r\nContent-Length: "
                        + Encoding.UTF8.GetByteCount(body ?? "") + "\r\nConnection: close\r\n\r\n" + body);
                    return Player.ReadMessage(s); // the status line goes by as a header
                }
            }
        }

        static bool Up()
        {
            try
            {
                Http(false, "ping");
                Http(true, "ping");
                return true;
            }
            catch
            {
                return false;
            }
        }

        // Posts to the running player and turns its [{"success":...}] reply into an exit code.
        static int Call(bool agent, string path, string body)
        {
            JArray reply = JArray.Parse(Http(agent, path, body));
            if ((bool)reply[0]["success"])
            {
                return 0;
            }
            return 1;
        }

        static int Start(bool hidden)
        {
            if (Up())
            {
                return 0;
            }
            // Its own standard streams, so that it holds none of the caller's open after the tool exits.
            Process.Start(new ProcessStartInfo(Exe, "--player" + (hidden ? " hidden" : ""))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            for (int i = 0; i < 100; i++)
            {
                if (Up())
                {
                    return 0;
                }
                Thread.Sleep(200);
            }
            return 1;
        }

        static void Quit()
        {
            try
            {
                Http(false, "quit", "");
            }
            catch
            {
            }
            for (int i = 0; i < 50 && Up(); i++)
            {
                Thread.Sleep(200);
            }
        }

        static string Arg(string[] a, string flag)
        {
            int i = Array.IndexOf(a, flag);
            if (i >= 0 && i + 1 < a.Length)
            {
                return a[i + 1];
            }
            return null;
        }

        static int Main(string[] a)
        {
            // Started by a path with backslashes, Mono takes the wrong folder as app base: load Newtonsoft.Json from ours.
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
                Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(Exe), new AssemblyName(e.Name).Name + ".dll"));
            if (a.Length > 0 && a[0] == "--player")
            {
                return Player.Run(a.Length > 1, Reg);
            }
            switch (Path.GetFileNameWithoutExtension(Exe))
            {
                case "HD-StartLauncher": // [-s]: starts the player, or shows its frontend when it runs already
                    if (Up())
                    {
                        return Call(false, "setfrontendvisibility", "visible=True");
                    }
                    return Start(false);
                case "HD-RunApp": // -h: start with the frontend hidden; -p PKG -a ACTIVITY -nl: open that app
                    string pkg = Arg(a, "-p");
                    if (pkg == null)
                    {
                        return Start(a.Contains("-h"));
                    }
                    if (Start(false) != 0)
                    {
                        return 1;
                    }
                    return Call(false, "runapp", "package=" + pkg + "&activity=" + Arg(a, "-a"));
                case "HD-ApkHandler": // PATH silent
                    // Rule: package = the apk's file name without ".apk", version = "1." + the file's size in
                    // bytes, app name = the package's last dot-separated segment.
                    var apk = new FileInfo(a[0]);
                    if (!apk.Exists || Start(false) != 0)
                    {
                        return 1;
                    }
                    string name = Path.GetFileNameWithoutExtension(a[0].Replace('\\', '/'));
                    return Call(true, "install", "package=" + name + "&version=1." + apk.Length + "&appname=" + name.Split('.').Last());
                case "HD-logCollector": // -d DIR: copies the player's log into DIR
                    string dir = string.Join(" ", a.SkipWhile(x => x != "-d").Skip(1));
                    Directory.CreateDirectory(dir);
                    if (File.Exists(Player.LogFile(Reg)))
                    {
                        File.Copy(Player.LogFile(Reg), Path.Combine(dir, "Player.log"), true);
                    }
                    return 0;
                case "HD-QuitMultiInstance":
                    Quit();
                    return 0;
                case "HD-DeployTool_Uninstaller": // [-s]: stops the player, removes what the installer registered
                    Quit();
                    string inst = Convert.ToString(Reg("InstallDir")).Replace('\\', '/');
                    Registry.LocalMachine.DeleteSubKeyTree(Key, false);
                    using (RegistryKey s = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services", true))
                    {
                        foreach (string n in s?.GetSubKeyNames() ?? new string[0])
                        {
                            string img;
                            using (RegistryKey k = s.OpenSubKey(n))
                            {
                                img = Convert.ToString(k.GetValue("ImagePath")).Replace('\\', '/').TrimStart('"');
                            }
                            if (inst != "" && img.StartsWith(inst, StringComparison.OrdinalIgnoreCase))
                            {
                                s.DeleteSubKeyTree(n);
                            }
                        }
                    }
                    return 0;
                case "HD-GLCheck": // [DIR]: the first display device (PCI class 0x03xxxx) in /sys, else a software rasterizer
                    string gpu = null;
                    if (Directory.Exists("/sys/bus/pci/devices"))
                    {
                        gpu = Directory.GetDirectories("/sys/bus/pci/devices").FirstOrDefault(d => File.ReadAllText(d + "/class").StartsWith("0x03"));
                    }
                    Func<string, string> id = f => File.ReadAllText(gpu + "/" + f).Trim();
                    string vendor = gpu == null ? "Software" : "PCI vendor " + id("vendor");
                    string renderer = gpu == null ? "Software rasterizer" : "PCI device " + id("vendor") + ":" + id("device");
                    Console.WriteLine("GlRenderMode=1\nGlVendor=" + vendor + "\nGlRenderer=" + renderer + "\nGlVersion=3.0");
                    return 0;
                case "HD-TaskbarPin": // ACTION
                    using (RegistryKey k = Registry.CurrentUser.CreateSubKey(Key))
                    {
                        k.SetValue("Taskbar", string.Join(" ", a));
                    }
                    return 0;
            }
            Console.Error.WriteLine("unknown tool " + Exe);
            return 1;
        }
    }
}
