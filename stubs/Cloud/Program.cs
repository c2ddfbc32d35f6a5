// Stand-in for the vendor's cloud service the installer talks to. Usage: Cloud.exe PORT EVENTS_FILE [WELCOME_URL].
// GET /api/installerconfig?tag=TAG answers whether a welcome page is set; POST /stats/installerevent and
// /stats/systeminfo take form fields. Each of these requests is appended to EVENTS_FILE as one JSON line
// {"path":..., query or form fields...}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace Cloud
{
    static class Program
    {
        static void Main(string[] args)
        {
            string events = args[1];
            string welcome = args.Length > 2 ? args[2] : null;
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
            listener.Start();
            Console.WriteLine("listening");
            while (true)
            {
                HttpListenerContext c = listener.GetContext();
                HttpListenerRequest q = c.Request;
                string path = q.Url.AbsolutePath;
                string data = q.Url.Query.TrimStart('?');
                string reply;
                switch (q.HttpMethod + " " + path)
                {
                    case "GET /api/installerconfig":
                        reply = welcome != null ? JsonConvert.SerializeObject(new { success = "true", url = welcome }) : "{\"success\":\"false\"}";
                        break;
                    case "POST /stats/installerevent":
                    case "POST /stats/systeminfo":
                        using (var r = new StreamReader(q.InputStream, q.ContentEncoding))
                        {
                            data = r.ReadToEnd();
                        }
                        reply = "{\"success\":true}";
                        break;
                    default:
                        c.Response.StatusCode = 404;
                        c.Response.Close();
                        continue;
                }
                var line = new Dictionary<string, string> { ["path"] = path };
                foreach (string pair in data.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] kv = pair.Split(new[] { '=' }, 2);
                    line[Decode(kv[0])] = kv.Length > 1 ? Decode(kv[1]) : "";
                }
                File.AppendAllText(events, JsonConvert.SerializeObject(line) + "\n");
                byte[] body = Encoding.UTF8.GetBytes(reply);
                c.Response.ContentType = "application/json";
                c.Response.OutputStream.Write(body, 0, body.Length);
                c.Response.Close();
            }
        }

        static string Decode(string s)
        {
            return Uri.UnescapeDataString(s.Replace('+', ' '));
        }
    }
}
