/*
 * Checks only whether some non-loopback network interface is up, not whether any particular server
 * can be reached.
 */
using System.Net.NetworkInformation;

namespace PCB_Client.Helpers
{
    public static class NetHelper
    {
        /// <summary>
        /// 本机是否有可用的网络连接
        /// </summary>
        public static bool IsOnLine()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
