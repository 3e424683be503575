/*
 * Ensures this PC has an IPv4 address in the device subnet from AppConfig. It scans operational
 * Ethernet adapters for an address that matches the configured segment under the configured mask.
 * If none matches, it adds the configured address to the first such adapter by running netsh. It
 * returns true when a match already exists or when netsh exits with code 0. It returns false when
 * there is no Ethernet adapter or netsh fails.
 */
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using PCB_Client.Models;

namespace PCB_Client.Helpers
{
    public static class NetworkConfigHelper
    {
        /// <summary>
        /// 让本机有线网卡处在设备网段(AppConfig.DeviceIpAddressSegment/DeviceSubNetMask)：
        /// 已有该网段地址时直接成功，否则用 netsh 给第一块已连接的有线网卡加上该地址
        /// </summary>
        /// <returns>本机是否已在设备网段</returns>
        public static bool AutoAdjustNetworkConfig()
        {
            // DeviceIpAddressSegment serves both as the network to compare against and as the
            // address netsh adds, so it must be a valid host address. Invalid text throws
            // FormatException.
            byte[] ip = IPAddress.Parse(AppConfig.DeviceIpAddressSegment).GetAddressBytes();
            byte[] mask = IPAddress.Parse(AppConfig.DeviceSubNetMask).GetAddressBytes();
            var nics = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                .ToList();
            foreach (var nic in nics)
            {
                foreach (var ua in nic.GetIPProperties().UnicastAddresses)
                {
                    if (ua.Address.AddressFamily != AddressFamily.InterNetwork)
                    {
                        continue;
                    }
                    byte[] a = ua.Address.GetAddressBytes();
                    if (Enumerable.Range(0, 4).All(i => (a[i] & mask[i]) == (ip[i] & mask[i])))
                    {
                        return true;
                    }
                }
            }
            // Wireless and down adapters were filtered out, so with no wired link netsh is never
            // run.
            if (nics.Count == 0)
            {
                return false;
            }

            // The adapter name is quoted because names may contain spaces. Adding an address
            // normally requires administrator rights; without them netsh exits non-zero and the
            // method returns false.
            var psi = new ProcessStartInfo("netsh", string.Format("interface ipv4 add address name=\"{0}\" address={1} mask={2}",
                nics[0].Name, AppConfig.DeviceIpAddressSegment, AppConfig.DeviceSubNetMask))
            {
                CreateNoWindow = true,
                UseShellExecute = false
            };
            using (var p = Process.Start(psi))
            {
                // Blocks the calling thread until netsh finishes.
                p.WaitForExit();
                return p.ExitCode == 0;
            }
        }
    }
}
