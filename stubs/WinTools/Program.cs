// Stand-in for Windows' sc.exe and netsh.exe (service control, HTTP URL reservations), which the installer
// runs. It records in HKLM what Windows would: services under SYSTEM\CurrentControlSet\Services\<Name>,
// reservations as url=user values under ...\Services\HTTP\Parameters\UrlAclInfo.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

namespace WinTools
{
    static class Program
    {
        const string Services = @"SYSTEM\CurrentControlSet\Services\", UrlAcl = Services + @"HTTP\Parameters\UrlAclInfo";
        const string Marked = "The specified service has been marked for deletion.";
        static readonly Dictionary<string, int> Types = new Dictionary<string, int> { ["own"] = 16, ["kernel"] = 1 };
        static readonly Dictionary<string, int> Starts = new Dictionary<string, int> { ["boot"] = 0, ["system"] = 1, ["auto"] = 2, ["demand"] = 3 };

        static int Main(string[] args)
        {
            string me = Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location.Replace('\\', '/'));
            if (me.Equals("netsh", StringComparison.OrdinalIgnoreCase))
            {
                return Netsh(args);
            }
            return Sc(args);
        }

        static int Fail(string op, int code, string text)
        {
            Console.WriteLine("[SC] {0} FAILED {1}:\n\n{2}\n", op, code, text);
            return code;
        }

        static int Usage()
        {
            Console.WriteLine("USAGE:\n        sc [command] [service name] <option1> <option2>...\n        create: binPath= <path> type= <own|kernel> start= <boot|system|auto|demand> DisplayName= <name>");
            return 1639;
        }

        // sc's options are "key=" then the value as the next argument.
        static int Sc(string[] a)
        {
            if (a.Length < 2)
            {
                return Usage();
            }
            string cmd = a[0].ToLowerInvariant();
            string name = a[1];
            RegistryKey k = Registry.LocalMachine.OpenSubKey(Services + name, true);
            bool marked = k != null && 1.Equals(k.GetValue("DeleteFlag"));
            int state = k == null ? 0 : (int)k.GetValue("State", 1);
            int t = k == null ? 0 : (int)k.GetValue("Type", 16);
            if (cmd == "create")
            {
                var o = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                for (int i = 2; i < a.Length; i += 2)
                {
                    if (!a[i].EndsWith("=") || i + 1 >= a.Length)
                    {
                        return Usage();
                    }
                    o[a[i].TrimEnd('=')] = a[i + 1];
                }
                if (!o.TryGetValue("binPath", out string bin) || !Pick(o, "type", "own", Types, out int type) || !Pick(o, "start", "demand", Starts, out int start))
                {
                    return Usage();
                }
                if (k != null)
                {
                    if (marked)
                    {
                        return Fail("CreateService", 1072, Marked);
                    }
                    return Fail("CreateService", 1073, "The specified service already exists.");
                }
                using (k = Registry.LocalMachine.CreateSubKey(Services + name))
                {
                    k.SetValue("ImagePath", bin);
                    k.SetValue("DisplayName", o.TryGetValue("DisplayName", out string display) ? display : name);
                    k.SetValue("Start", start);
                    k.SetValue("Type", type);
                    // State is kept in the service's registry key in this stub; Windows holds a
                    // service's running state in the service control manager, not under its key.
                    k.SetValue("State", 1);
                }
                Console.WriteLine("[SC] CreateService SUCCESS");
                return 0;
            }
            if (k == null)
            {
                return Fail("OpenService", 1060, "The specified service does not exist as an installed service.");
            }
            switch (cmd)
            {
                case "query":
                    break;
                case "start":
                    if (marked)
                    {
                        return Fail("StartService", 1072, Marked);
                    }
                    if (state == 4)
                    {
                        return Fail("StartService", 1056, "An instance of the service is already running.");
                    }
                    // Starting only records the running state here, and no process is launched
                    // from ImagePath, unlike sc start, which makes Windows run the service.
                    state = 4;
                    k.SetValue("State", state);
                    break;
                case "stop":
                    if (state != 4)
                    {
                        return Fail("ControlService", 1062, "The service has not been started.");
                    }
                    state = 1;
                    if (marked)
                    {
                        Remove(k, name);
                    }
                    else
                    {
                        k.SetValue("State", state);
                    }
                    break;
                case "delete":
                    if (marked)
                    {
                        return Fail("DeleteService", 1072, Marked);
                    }
                    if (state == 4)
                    {
                        k.SetValue("DeleteFlag", 1);
                    }
                    else
                    {
                        Remove(k, name);
                    }
                    Console.WriteLine("[SC] DeleteService SUCCESS");
                    return 0;
                default:
                    return Usage();
            }
            // The query output has only the TYPE and STATE lines; sc query also prints exit code,
            // checkpoint and wait hint lines.
            Console.WriteLine("\nSERVICE_NAME: {0}\n        TYPE               : {1:x}  {2}\n        STATE              : {3}  {4}\n",
                name, t, t == 1 ? "KERNEL_DRIVER" : "WIN32_OWN_PROCESS", state, state == 4 ? "RUNNING" : "STOPPED");
            return 0;
        }

        static bool Pick(Dictionary<string, string> o, string key, string def, Dictionary<string, int> map, out int v)
        {
            string value = o.TryGetValue(key, out string s) ? s.ToLowerInvariant() : def;
            return map.TryGetValue(value, out v);
        }

        static void Remove(RegistryKey k, string name)
        {
            k.Close();
            Registry.LocalMachine.DeleteSubKeyTree(Services + name);
        }

        // netsh http add|delete|show urlacl, options as key=value.
        static int Netsh(string[] a)
        {
            var o = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 3; i < a.Length; i++)
            {
                int eq = a[i].IndexOf('=');
                if (eq > 0)
                {
                    o[a[i].Substring(0, eq)] = a[i].Substring(eq + 1);
                }
            }
            o.TryGetValue("url", out string url);
            o.TryGetValue("user", out string user);
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(UrlAcl))
            {
                bool has = url != null && k.GetValue(url) != null;
                switch (string.Join(" ", a, 0, Math.Min(3, a.Length)).ToLowerInvariant())
                {
                    case "http add urlacl" when url != null && user != null:
                        if (has)
                        {
                            return NetshFail("add", 183, "Cannot create a file when that file already exists.");
                        }
                        // The value holds the user name as given; Windows stores a binary security
                        // descriptor there, and netsh show prints the user from it together with
                        // Listen and Delegate lines.
                        k.SetValue(url, user);
                        Console.WriteLine("\nURL reservation successfully added\n");
                        return 0;
                    case "http delete urlacl" when url != null:
                        if (!has)
                        {
                            return NetshFail("delete", 2, "The system cannot find the file specified.");
                        }
                        k.DeleteValue(url);
                        Console.WriteLine("\nURL reservation successfully deleted\n");
                        return 0;
                    case "http show urlacl":
                        Console.WriteLine("\nURL Reservations:\n-----------------\n");
                        foreach (string u in k.GetValueNames())
                        {
                            if (url == null || u == url)
                            {
                                Console.WriteLine("    Reserved URL            : {0}\n        User: {1}\n", u, k.GetValue(u));
                            }
                        }
                        return 0;
                }
            }
            Console.WriteLine("The syntax supplied for this command is not valid. Check help for the correct syntax.");
            return 1;
        }

        static int NetshFail(string op, int code, string text)
        {
            Console.WriteLine("\nUrl reservation {0} failed, Error: {1}\n{2}\n", op, code, text);
            return 1;
        }
    }
}
