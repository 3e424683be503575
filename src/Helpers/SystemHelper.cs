/*
 * Formats up to the first six bytes of a hardware address as uppercase two-digit hex, joined by an
 * optional separator. With the default empty separator the result is 0A1B2C3D4E5F.
 */
using System.Linq;

namespace PCB_Client.Helpers
{
    public static class SystemHelper
    {
        /// <summary>
        /// 6字节物理地址转为十六进制字符串，例如 "0A-1B-2C-3D-4E-5F"
        /// </summary>
        public static string byte6ToMac(byte[] mac, string separator = "")
        {
            // Extra bytes are ignored, a shorter array gives fewer groups, and a null array
            // throws.
            return string.Join(separator, mac.Take(6).Select(b => b.ToString("X2")));
        }
    }
}
