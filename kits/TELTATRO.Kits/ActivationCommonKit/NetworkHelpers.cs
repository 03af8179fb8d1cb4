using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace TELTATRO.ActivationCommonKit
{
    /// <summary>
    /// Facts about this machine's network and hardware that an activation request reports.
    /// </summary>
    public static class NetworkHelpers
    {
        /// <summary>
        /// The first IPv4 address of a working, non-loopback network interface; empty when there is
        /// none.
        /// </summary>
        public static string GetIPAddress()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Select(a => a.Address)
                .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork)?.ToString() ?? string.Empty;
        }

        public static string GetNetworkDomainName()
        {
            return IPGlobalProperties.GetIPGlobalProperties().DomainName;
        }

        /// <summary>
        /// True when the machine's firmware names a hypervisor.
        /// </summary>
        public static bool IsVirtualMachine()
        {
            string vendor;
            if (OperatingSystem.IsWindows())
            {
                vendor = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\HARDWARE\DESCRIPTION\System\BIOS", "SystemManufacturer", "") + " "
                    + Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\HARDWARE\DESCRIPTION\System\BIOS", "SystemProductName", "");
            }
            else
            {
                vendor = ReadOrEmpty("/sys/class/dmi/id/sys_vendor") + " " + ReadOrEmpty("/sys/class/dmi/id/product_name");
            }

            return new[] { "VMware", "VirtualBox", "KVM", "QEMU", "Xen", "Virtual Machine", "Parallels" }
                .Any(name => vendor.Contains(name, StringComparison.OrdinalIgnoreCase));
        }

        static string ReadOrEmpty(string path)
        {
            return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
        }
    }
}
