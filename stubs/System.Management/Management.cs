// Stand-in for System.Management (WMI), used by Form2TeX where the build is not on Windows: Mono's
// System.Management throws NotImplementedException for ManagementClass.GetInstances(). Only the class
// the project reads (Win32_NetworkAdapterConfiguration) and only the property it reads ("MacAddress")
// are here: one instance per network adapter, its MAC address taken from System.Net.NetworkInformation.
using System.Linq;
using System.Net.NetworkInformation;

namespace System.Management
{
    public class ManagementClass
    {
        public ManagementClass(string path)
        {
        }

        public ManagementObject[] GetInstances()
        {
            return NetworkInterface.GetAllNetworkInterfaces().Select(n => new ManagementObject(n.GetPhysicalAddress().GetAddressBytes())).ToArray();
        }
    }

    public class ManagementObject
    {
        readonly string macAddress;

        internal ManagementObject(byte[] address)
        {
            // WMI writes a MAC address as "00:1A:2B:3C:4D:5E" and gives null for an adapter without one.
            if (address.Length > 0)
                macAddress = string.Join(":", address.Select(b => b.ToString("X2")));
        }

        public object this[string propertyName]
        {
            get { return propertyName == "MacAddress" ? macAddress : null; }
        }
    }
}
