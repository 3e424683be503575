/*
 * Declares the structures passed between the client and the native VSNET library: channel start
 * parameters with a message callback, the device-wide parameter block read by command 6 and
 * written by command 7, gain mode, version strings, and temperature span and environment records.
 * Field order and marshaling attributes define the native layout, so changing either changes what
 * the library reads. Result is internal and is not marshaled; it pairs a status code with any
 * payload object.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace PCB_Client
{
    internal struct Result
    {
        /// <summary>
        /// The payload is typed as object, so callers must cast it back to whatever the code that
        /// filled it stored.
        /// </summary>
        public int code;
        public object data;
    }

    //增益模式
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct VSNETGAINMODE
    {
        public int m_gaintype;	// 0 通常模式  1 调试模式
        public int m_gainmode;	// 0 low 1 high 2 auto
    };

    public enum VideoDecodeMode
    {
        DECODE_EVENT_MEMORY_DESTORT = 1,
    };

    //机芯自带版本
    public struct VERSIONINFO
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public String pStrBSPVer;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public String pStrAPPVer;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public String pStrBSPBuildTime; /* 形如“2013-7-16 17:18:41”的字符串 */
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public String pStrAPPBuildTime; /* 形如“2013-7-16 17:18:41”的字符串 */
    };

    //自定义矩形结构体
    public struct VSNETRECT
    {
        public Int32 left;
        public Int32 top;
        public Int32 right;
        public Int32 bottom;
    };

    //客户端通道信息(VSNET_ClientStart)
    [StructLayout(LayoutKind.Sequential)]
    public struct CHANNEL_CLIENTINFO
    {
        /// <summary>
        /// LPStr strings are marshaled as pointers to separate null-terminated ANSI copies. The
        /// struct holds pointers, not inline text.
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string m_sername;
        [MarshalAs(UnmanagedType.LPStr)]
        public string m_username;
        [MarshalAs(UnmanagedType.LPStr)]
        public string m_password;
        public int m_buffnum;
        public int m_tranType;
        public byte m_ch;
        public int m_nChmsgid;
        public ushort m_playstart;
        [MarshalAs(UnmanagedType.LPStr)]
        public string url;
        public uint nColorKey;
        public IntPtr m_hVideohWnd;
        public IntPtr m_hChMsgWnd;
        public IntPtr context;
        /// <summary>
        /// The native side receives this delegate as a function pointer. Managed code must keep the
        /// delegate referenced for as long as native code may call it, or the garbage collector can
        /// reclaim it.
        /// </summary>
        public MessageCallBack messagecallback;
    };

    //设备整体参数(命令6读取，命令7设置)
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct WHOLEPARAM
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string m_servername;
        /// <summary>
        /// This is an inline six-byte array, so the managed array must hold six bytes when the
        /// struct is marshaled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] m_phyAddr;
        /// <summary>
        /// The version block is embedded inline as four 50-character ANSI buffers, not as a
        /// pointer.
        /// </summary>
        public VERSIONINFO m_version;
    };

    //测温区间
    [StructLayout(LayoutKind.Sequential)]
    public struct DEV_TEMP_SPAN
    {
        /// <summary>
        /// This int acts as a boolean, with nonzero meaning automatic.
        /// </summary>
        public int bAuto;
        public float fTempMax;
        public float fTempMin;
    };

    //设备测温环境参数
    [StructLayout(LayoutKind.Sequential)]
    public struct DEV_ENV_INFO
    {
        public float fEmissivity;
        public float fDistance;
        public float fReflTemp;
        public float fAtmTemp;
        public float fHumidity;
    };
}
