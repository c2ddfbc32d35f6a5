// Stand-in for the app player itself: serves its frontend service (FrontendServerPort) and agent service
// (AgentServerPort) on 127.0.0.1 until POST /quit, keeping its state in memory and logging each request to
// Player.log in LogDir (beside the exe when LogDir is unset). Its own endpoints besides the API's: frontend
// /runapp, /quit and /state (the whole state, for checks), agent /install.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace AppPlayer
{
    class App
    {
        public string package, version, appname;
        public int data; // what the app has stored: one record per launch
    }

    class Player
    {
        const string Launcher = "com.android.launcher/com.android.launcher.Launcher";
        const int DefaultWidth = 1280, DefaultHeight = 720, FrameWidth = 16, FrameHeight = 39;

        public int volume = 65535, width = DefaultWidth, height = DefaultHeight, shake, zoom, zoomX, zoomY;
        public bool visible, keymapping = true;
        public string keymapTool, keymapRefreshed;
        public List<string> displayed = new List<string> { Launcher };
        public Dictionary<string, App> apps = new Dictionary<string, App>();
        public HashSet<string> running = new HashSet<string>();

        static readonly ManualResetEvent quit = new ManualResetEvent(false);
        static string log;

        public static string LogFile(Func<string, object> reg)
        {
            string dir = Convert.ToString(reg("LogDir")).Replace('\\', '/');
            if (dir == "")
            {
                dir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location.Replace('\\', '/'));
            }
            return Path.Combine(dir, "Player.log");
        }

        static void Log(string line)
        {
            lock (quit)
            {
                File.AppendAllText(log, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + line + "\n");
            }
        }

        public static int Run(bool hidden, Func<string, object> reg)
        {
            log = LogFile(reg);
            Directory.CreateDirectory(Path.GetDirectoryName(log));
            var p = new Player { visible = !hidden };
            var listeners = new[] { "FrontendServerPort", "AgentServerPort" }.Select(port => new TcpListener(IPAddress.Loopback, Convert.ToInt32(reg(port)))).ToArray();
            foreach (TcpListener l in listeners)
            {
                l.Start();
            }
            Log("player started, frontend " + (hidden ? "hidden" : "shown"));
            // Polled, so that no thread stays blocked in accept when the player stops.
            while (!quit.WaitOne(10))
            {
                for (int i = 0; i < 2; i++)
                {
                    while (listeners[i].Pending())
                    {
                        TcpClient c = listeners[i].AcceptTcpClient();
                        bool agent = i == 1;
                        var serve = new Thread(() =>
                        {
                            try
                            {
                                p.Serve(c, agent);
                            }
                            catch (Exception)
                            {
                            }
                        });
                        serve.IsBackground = true;
                        serve.Start();
                    }
                }
            }
            foreach (TcpListener l in listeners)
            {
                l.Stop();
            }
            Log("player stopped");
            return 0;
        }

        public static string ReadLine(Stream s)
        {
            var b = new List<byte>();
            for (int c; (c = s.ReadByte()) >= 0 && c != '\n';)
            {
                b.Add((byte)c);
            }
            return Encoding.UTF8.GetString(b.ToArray()).TrimEnd('\r');
        }

        // Header lines up to the blank one, then the Content-Length body.
        public static string ReadMessage(Stream s, Action<string> header = null)
        {
            int length = 0;
            for (string h; (h = ReadLine(s)) != "";)
            {
                if (h.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                {
                    length = int.Parse(h.Substring(15));
                }
                header?.Invoke(h);
            }
            var data = new byte[length];
            for (int n = 0, r = 1; n < length && r > 0; n += r)
            {
                r = s.Read(data, n, length - n);
            }
            return Encoding.UTF8.GetString(data);
        }

        // One HTTP/1.1 request per connection; the client closes it after the answer.
        void Serve(TcpClient c, bool agent)
        {
            using (c)
            {
                using (NetworkStream s = c.GetStream())
                {
                    c.ReceiveTimeout = 10000;
                    string[] target = ReadLine(s).Split(' ').Skip(1).FirstOrDefault()?.Split(new[] { '?' }, 2) ?? new[] { "" };
                    string body = ReadMessage(s, h =>
                    {
                        if (h.EndsWith("100-continue", StringComparison.OrdinalIgnoreCase))
                        {
                            Write(s, "HTTP/1.1 100 Continue\r\n\r\n");
                        }
                    });
                    string path = target[0].Trim('/').ToLowerInvariant();
                    var q = new Dictionary<string, string>();
                    foreach (string pair in ((target.Length > 1 ? target[1] : "") + "&" + body).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        string[] kv = pair.Split(new[] { '=' }, 2);
                        q[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : "";
                    }
                    JToken reply;
                    try
                    {
                        lock (this)
                        {
                            reply = agent ? Agent(path, q) : Frontend(path, q);
                        }
                    }
                    catch (Exception e)
                    {
                        reply = Result(false, new { reason = e.Message });
                    }
                    Log((agent ? "agent /" : "frontend /") + path + " " + body + " -> " + reply?.ToString(Newtonsoft.Json.Formatting.None));
                    string json = reply?.ToString() ?? "";
                    Write(s, (reply == null ? "HTTP/1.1 404 Not Found" : "HTTP/1.1 200 OK") + "\r\nContent-Type: application/json; charset=utf-8\r\nContent-Length: "
                        + Encoding.UTF8.GetByteCount(json) + "\r\nConnection: close\r\n\r\n" + json);
                    s.ReadByte(); // the client closes first, so no TIME_WAIT holds the port against a restart
                    if (path == "quit")
                    {
                        quit.Set();
                    }
                }
            }
        }

        public static void Write(Stream s, string text)
        {
            byte[] b = Encoding.UTF8.GetBytes(text);
            s.Write(b, 0, b.Length);
        }

        // The reply shape most callers parse: an array whose first element has "success".
        static JToken Result(bool ok, object fields = null)
        {
            JObject o = fields == null ? new JObject() : JObject.FromObject(fields);
            o.AddFirst(new JProperty("success", ok));
            return new JArray(o);
        }

        // Closes the app's screens: the one below becomes the displayed app.
        void Close(string package)
        {
            displayed.RemoveAll(d => d != Launcher && d.StartsWith(package + "/"));
        }

        JToken Frontend(string path, Dictionary<string, string> q)
        {
            string current = displayed.Last();
            switch (path)
            {
                case "ping":
                    return Result(true);
                case "state":
                    return JObject.FromObject(this);
                case "quit":
                    return Result(true);
                case "setvolume":
                    volume = int.Parse(q["vol"]);
                    return Result(true);
                case "getvolume":
                    return Result(true, new { volume });
                case "getfesize":
                    return Result(true, new { Width = width + FrameWidth, Height = height + FrameHeight, ClientWidth = width, ClientHeight = height });
                case "resizewindow": // x and y give the client size; without them the default size comes back
                    int x = q.ContainsKey("x") ? int.Parse(q["x"]) : DefaultWidth;
                    int y = q.ContainsKey("y") ? int.Parse(q["y"]) : DefaultHeight;
                    if (x <= 0 || y <= 0)
                    {
                        return Result(false);
                    }
                    width = x;
                    height = y;
                    return Result(true);
                case "gohome":
                    if (current != Launcher)
                    {
                        displayed.Add(Launcher);
                    }
                    return Result(true);
                case "goback":
                    if (displayed.Count > 1)
                    {
                        displayed.RemoveAt(displayed.Count - 1);
                    }
                    return Result(true);
                case "shake":
                    shake = int.Parse(q["time"]);
                    return Result(true);
                case "closescreen":
                    visible = false;
                    return Result(true);
                case "setfrontendvisibility":
                    visible = bool.Parse(q["visible"]);
                    return Result(true);
                case "appdisplayed":
                    return Result(true, new { LastAppDisplayed = current });
                case "getcurrentkeymappingstatus":
                    return new JObject { ["success"] = true, ["keymapping"] = keymapping };
                case "setkeymappingstate":
                    keymapping = bool.Parse(q["keymapping"]);
                    return Result(true);
                case "keymap": // the tool opens on the displayed app
                    keymapTool = current.Split('/')[0];
                    return Result(true);
                case "refreshkeymap":
                    keymapRefreshed = current.Split('/')[0];
                    return Result(true);
                case "zoom":
                    zoom = Math.Max(0, zoom + (q["direction"] == "in" ? 1 : -1));
                    zoomX = int.Parse(q["x"]);
                    zoomY = int.Parse(q["y"]);
                    return Result(true, new { zoom });
                case "runapp": // what HD-RunApp -p asks for
                    if (!apps.TryGetValue(q["package"], out App app))
                    {
                        return Result(false, new { reason = "not installed" });
                    }
                    Close(app.package);
                    displayed.Add(app.package + "/" + q["activity"]);
                    running.Add(app.package);
                    app.data++;
                    visible = true;
                    return Result(true);
            }
            return null;
        }

        JToken Agent(string path, Dictionary<string, string> q)
        {
            q.TryGetValue(path == "stopapp" ? "pkg" : "package", out string pkg); // StopApp sends pkg=, the others package=
            switch (path)
            {
                case "ping":
                    return Result(true);
                case "getapplist":
                    return JArray.FromObject(apps.Values);
                case "isappinstalled":
                    return new JObject { ["success"] = true, ["installed"] = apps.ContainsKey(pkg) };
                case "install": // what HD-ApkHandler asks for
                    apps[pkg] = new App { package = pkg, version = q["version"], appname = q["appname"] };
                    return Result(true);
                case "uninstall":
                    running.Remove(pkg);
                    Close(pkg);
                    return Result(apps.Remove(pkg));
                case "stopapp":
                    Close(pkg);
                    return Result(running.Remove(pkg));
                case "clearappdata":
                    if (!apps.TryGetValue(pkg, out App app))
                    {
                        return Result(false);
                    }
                    app.data = 0;
                    return Result(true);
            }
            return null;
        }
    }
}
