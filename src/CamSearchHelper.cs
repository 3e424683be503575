/*
 * Declares the native entry points of CamSearch.dll that the client calls directly: start up and
 * clean up the library, search for cameras with a wait value and a callback, write network
 * settings to a device identified by its MAC bytes, and reset a device by MAC. Each call returns a
 * bool success flag, and the private _old variants differ in marshalling their strings as ANSI.
 */
using System.Runtime.InteropServices;

namespace PCB_Client
{
    public class CamSearchHelper
    {
        [DllImport("CamSearch.dll", CharSet = CharSet.Auto)]
        public static extern bool CAMSEAR_Startup();
        [DllImport("CamSearch.dll", CharSet = CharSet.Auto)]
        public static extern bool CAMSEAR_Cleanup();
        [DllImport("CamSearch.dll", CharSet = CharSet.Auto)]
        public static extern bool CAMSEAR_Searchcam(int m_wait, SearchDeviceCallBack searchDevicecallback,string localurl);
        [DllImport("CamSearch.dll", CharSet = CharSet.Auto)]
        public static extern bool CAMSEAR_Searchcam_old(int m_wait, SearchDeviceCallBack searchDevicecallback, string localurl);

        [DllImport("CamSearch.dll", CharSet = CharSet.Auto)]
        public static extern bool CAMSEAR_SearchSeturl(
            byte[] m_mac, 
            string m_sername, 
            string m_url,
            string m_submask,
            string m_getway,
            string m_multiip,
            string m_dns,
            ushort m_webport,
            ushort m_localport,
            ushort m_multiport,
            string localurl);
        [DllImport("CamSearch.dll", CharSet = CharSet.Ansi)]
        static private extern bool CAMSEAR_SearchSeturl_old(
            byte[] m_mac,
            string m_sername,
            string m_url,
            string m_submask,
            string m_getway,
            string m_multiip,
            string m_dns,
            ushort m_webport,
            ushort m_localport,
            ushort m_multiport,
            string localurl);

        [DllImport("CamSearch.dll", EntryPoint = "CAMSEAR_SearchReset", CharSet = CharSet.Auto)]
        public static extern bool CAMSEAR_SearchReset(byte[] m_mac, string localurl);
        [DllImport("CamSearch.dll", CharSet = CharSet.Ansi)]
        static private extern bool CAMSEAR_SearchReset_old(byte[] m_mac, string localurl);
    }
}
