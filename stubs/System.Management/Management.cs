// Stand-in for WMI (System.Management), which Mono does not implement, with only the members the
// vendor checks call. The Vendor of Win32_ComputerSystemProduct is read from the SMBIOS field
// sys_vendor that Linux publishes under /sys/class/dmi/id, or under the folder that WMI_DMI_PATH names.
using System.IO;
using System.Linq;

namespace System.Management
{
    public class SelectQuery
    {
        public SelectQuery(string queryString)
        {
            QueryString = queryString;
        }

        public string QueryString { get; private set; }
    }

    public class ManagementObjectSearcher
    {
        private readonly SelectQuery query;

        public ManagementObjectSearcher(SelectQuery query)
        {
            this.query = query;
        }

        public ManagementObject[] Get()
        {
            string className = query.QueryString.Trim().Split(' ').Last();
            if (!className.Equals("Win32_ComputerSystemProduct", StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Invalid class: " + className);
            }

            string folder = Environment.GetEnvironmentVariable("WMI_DMI_PATH") ?? "/sys/class/dmi/id";
            string file = Path.Combine(folder, "sys_vendor");
            PropertyData vendor = new PropertyData("Vendor", File.Exists(file) ? File.ReadAllText(file).Trim() : null);
            return new[] { new ManagementObject(new[] { vendor }) };
        }
    }

    public class ManagementObject
    {
        internal ManagementObject(PropertyData[] properties)
        {
            Properties = properties;
        }

        public PropertyData[] Properties { get; private set; }
    }

    public class PropertyData
    {
        internal PropertyData(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public object Value { get; private set; }
    }
}
