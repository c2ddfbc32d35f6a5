// Stands in for Windows' WMI (System.Management) on machines without it (Mono's throws
// NotImplementedException). It answers "Select <* | a, b> from <Class>" for the Win32_* classes
// the project queries, reading this machine's /proc, /sys and /etc files.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string cls;
        private readonly string[] props;

        public ManagementObjectSearcher(string query)
            : this("root\\CIMV2", query)
        {
        }

        /// <summary>
        /// The scope argument is ignored here, although System.Management queries the namespace it
        /// names. A query that is not of the Select form throws ArgumentException at once here,
        /// while the real searcher reports a bad query as a ManagementException only when Get runs.
        /// </summary>
        public ManagementObjectSearcher(string scope, string query)
        {
            // "Select <* | a, b> from <Class>", keywords in any case.
            string q = query.Trim();
            int from = q.LastIndexOf(" from ", StringComparison.OrdinalIgnoreCase);
            if (!q.StartsWith("select ", StringComparison.OrdinalIgnoreCase) || from < 0)
            {
                throw new ArgumentException("Unsupported query: " + query);
            }
            cls = q.Substring(from + 6).Trim();
            string list = q.Substring(7, from - 7).Trim();
            props = list == "*" ? null : list.Split(',').Select(p => p.Trim()).ToArray();
        }

        public ManagementObjectCollection Get() => Wmi.Query(cls, props);

        public void Dispose()
        {
        }
    }

    public class ManagementClass : ManagementObject
    {
        private readonly string cls;

        public ManagementClass(string path)
            : base(new Dictionary<string, object>())
        {
            cls = path.Substring(path.LastIndexOf(':') + 1);
        }

        public ManagementObjectCollection GetInstances() => Wmi.Query(cls, null);
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementBaseObject> items;

        internal ManagementObjectCollection(List<ManagementBaseObject> items)
        {
            this.items = items;
        }

        public int Count => items.Count;

        public IEnumerator<ManagementBaseObject> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose()
        {
        }
    }

    public class ManagementBaseObject : IDisposable
    {
        internal ManagementBaseObject(Dictionary<string, object> values)
        {
            Properties = new PropertyDataCollection(values);
        }

        public PropertyDataCollection Properties { get; }

        public object this[string name] => Properties[name].Value;

        public object GetPropertyValue(string name) => this[name];

        public void Dispose()
        {
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(Dictionary<string, object> values)
            : base(values)
        {
        }
    }

    public class PropertyDataCollection
    {
        private readonly Dictionary<string, object> values;

        internal PropertyDataCollection(Dictionary<string, object> values)
        {
            this.values = values;
        }

        public PropertyData this[string name]
        {
            get
            {
                // A missing property throws ArgumentException here; System.Management throws
                // ManagementException with the NotFound code.
                if (!values.TryGetValue(name, out object v))
                {
                    throw new ArgumentException("Not found: " + name);
                }
                return new PropertyData(name, v);
            }
        }
    }

    public class PropertyData
    {
        internal PropertyData(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }
    }

    internal static class Wmi
    {
        /// <summary>
        /// Unknown classes and unknown selected properties throw ArgumentException here, where WMI
        /// raises ManagementException (Invalid class, Invalid query). Each class also carries only
        /// the few properties built below, so any other property WMI defines for it fails in this
        /// stub.
        /// </summary>
        internal static ManagementObjectCollection Query(string cls, string[] props)
        {
            List<Dictionary<string, object>> all;
            switch (cls.ToLowerInvariant())
            {
                case "win32_computersystem":
                    all = ComputerSystem();
                    break;
                case "win32_processor":
                    all = Processors();
                    break;
                case "win32_operatingsystem":
                    all = OperatingSystem();
                    break;
                case "win32_videocontroller":
                    all = VideoControllers();
                    break;
                default:
                    throw new ArgumentException("Invalid class: " + cls);
            }
            var items = new List<ManagementBaseObject>();
            foreach (Dictionary<string, object> d in all)
            {
                Dictionary<string, object> values = d;
                if (props != null)
                {
                    values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    foreach (string p in props)
                    {
                        if (!d.TryGetValue(p, out object v))
                        {
                            throw new ArgumentException("Invalid query: " + p);
                        }
                        values.Add(p, v);
                    }
                }
                items.Add(new ManagementObject(values));
            }
            return new ManagementObjectCollection(items);
        }

        private static Dictionary<string, object> New() => new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        // One "key: value" dictionary per logical processor block of /proc/cpuinfo. The package and
        // core ids come from the block or, where it lacks them (ARM), from sysfs topology.
        private static List<Dictionary<string, string>> Cpus()
        {
            var cpus = new List<Dictionary<string, string>>();
            foreach (string block in File.ReadAllText("/proc/cpuinfo").Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                var d = block.Split('\n').Where(l => l.Contains(':')).GroupBy(l => l.Substring(0, l.IndexOf(':')).Trim())
                    .ToDictionary(g => g.Key, g =>
                    {
                        string l = g.First();
                        return l.Substring(l.IndexOf(':') + 1).Trim();
                    });
                if (!d.ContainsKey("processor"))
                {
                    continue;
                }
                string topo = "/sys/devices/system/cpu/cpu" + d["processor"] + "/topology/";
                if (!d.ContainsKey("physical id"))
                {
                    d["physical id"] = File.Exists(topo + "physical_package_id") ? File.ReadAllText(topo + "physical_package_id").Trim() : "0";
                }
                if (!d.ContainsKey("core id"))
                {
                    d["core id"] = File.Exists(topo + "core_id") ? File.ReadAllText(topo + "core_id").Trim() : d["processor"];
                }
                cpus.Add(d);
            }
            return cpus;
        }

        private static List<Dictionary<string, object>> ComputerSystem()
        {
            var cpus = Cpus();
            string mem = File.ReadLines("/proc/meminfo").First(l => l.StartsWith("MemTotal:"));
            var d = New();
            d["NumberOfProcessors"] = (uint)cpus.Select(c => c["physical id"]).Distinct().Count();
            d["NumberOfLogicalProcessors"] = (uint)cpus.Count;
            d["TotalPhysicalMemory"] = ulong.Parse(mem.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[1]) * 1024;
            return new List<Dictionary<string, object>> { d };
        }

        private static List<Dictionary<string, object>> Processors()
        {
            // WMI codes for the net48 Architecture values X86, X64, Arm, Arm64.
            ushort arch = new ushort[] { 0, 9, 5, 12 }[(int)RuntimeInformation.OSArchitecture];
            return Cpus().GroupBy(c => c["physical id"]).Select(g =>
            {
                var d = New();
                d["Name"] = g.First().TryGetValue("model name", out string name) ? name : "";
                d["NumberOfCores"] = (uint)g.Select(c => c["core id"]).Distinct().Count();
                d["Architecture"] = arch;
                return d;
            }).ToList();
        }

        private static List<Dictionary<string, object>> OperatingSystem()
        {
            var d = New();
            string line = File.ReadLines("/etc/os-release").FirstOrDefault(l => l.StartsWith("PRETTY_NAME="));
            d["Caption"] = line?.Substring(12).Trim('"');
            return new List<Dictionary<string, object>> { d };
        }

        // Display devices: PCI functions of class 0x03xxxx, or the drm cards when there is none.
        private static List<Dictionary<string, object>> VideoControllers()
        {
            var list = new List<Dictionary<string, object>>();
            string ids = new[] { "/usr/share/misc/pci.ids", "/usr/share/hwdata/pci.ids" }.FirstOrDefault(File.Exists);
            if (Directory.Exists("/sys/bus/pci/devices"))
            {
                foreach (string dev in Directory.GetDirectories("/sys/bus/pci/devices").OrderBy(p => p))
                {
                    if (!File.ReadAllText(dev + "/class").Trim().StartsWith("0x03"))
                    {
                        continue;
                    }
                    string v = File.ReadAllText(dev + "/vendor").Trim().Substring(2);
                    string p = File.ReadAllText(dev + "/device").Trim().Substring(2);
                    list.Add(Video(PciName(ids, v, p)));
                }
            }
            if (list.Count == 0 && Directory.Exists("/sys/class/drm"))
            {
                foreach (string card in Directory.GetFileSystemEntries("/sys/class/drm", "card*").Where(c => Path.GetFileName(c).Substring(4).All(char.IsDigit)).OrderBy(c => c))
                {
                    string ue = card + "/device/uevent";
                    string drv = File.Exists(ue) ? File.ReadLines(ue).FirstOrDefault(l => l.StartsWith("DRIVER=")) : null;
                    list.Add(Video(drv?.Substring(7) ?? Path.GetFileName(card)));
                }
            }
            return list;
        }

        private static Dictionary<string, object> Video(string description)
        {
            var d = New();
            d["Description"] = description;
            return d;
        }

        // "vvvv  Vendor" lines start a vendor; "\tdddd  Device" lines below it name its devices.
        private static string PciName(string ids, string vendor, string device)
        {
            string vn = null;
            string dn = null;
            if (ids != null)
            {
                foreach (string l in File.ReadLines(ids))
                {
                    if (vn == null)
                    {
                        if (l.StartsWith(vendor + "  "))
                        {
                            vn = l.Substring(6);
                        }
                    }
                    else if (l.StartsWith("\t" + device + "  "))
                    {
                        dn = l.Substring(7);
                        break;
                    }
                    else if (l.Length > 0 && l[0] != '\t' && l[0] != '#')
                    {
                        break;
                    }
                }
            }
            return (vn ?? "vendor 0x" + vendor) + " " + (dn ?? "device 0x" + device);
        }
    }
}
