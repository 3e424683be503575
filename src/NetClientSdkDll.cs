using System;
using System.Windows.Markup.Localizer;
using Renderer.Core;
using System.Runtime.InteropServices;
using System.Windows;

namespace PCB_Client
{
    /// <summary>
    /// Declarations for the exports of NetClient.dll, plus two kernel32 functions. Strings marked
    /// LPStr are converted to the ANSI code page, so a path or name with characters outside that
    /// code page does not reach the library intact. Methods that return or take bool use the
    /// default 4-byte Win32 BOOL marshalling. Default values on extern parameters, such as wserport
    /// = 3000, are filled in at each C# call site, and the native side never sees them as defaults.
    /// The marshaller does not keep callback delegates alive. The caller must hold a reference to
    /// each one for as long as the library may call it; otherwise the garbage collector can collect
    /// the delegate while native code still holds its pointer.
    /// </summary>
    public class NetClientSdkDll
    {
        /// <summary>
        /// The bare file name goes through the normal DLL search order. NetClient.dll must
        /// therefore be found beside the executable or on the search path, and its bitness must
        /// match the process. The library is loaded at the first call to any import here, not when
        /// the class is loaded. No CallingConvention is given, so every import uses the platform
        /// default, which must match how the library exports its functions.
        /// </summary>
        private const string dllPath = "NetClient.dll";

        #region dll函数
        /// <summary>
        /// The values start at 10 and are sent as plain integers to VSNET_ClientRecordBegin, so
        /// each member must keep the number the library expects. Every value is explicit, so the
        /// order of the list has no effect. default(RecordType) is 0, which names no member here,
        /// so an unassigned field of this type is not RECDT_INVALID.
        /// </summary>
        public enum RecordType
        {
            RECDT_INVALID = 10,            ///<无效值
            /// <summary>
            /// Leaves the format to the extension of the path passed to VSNET_ClientRecordBegin.
            /// Per that method's notes, .mp4 or .private gives the private MP4 format, and
            /// framerate is then not needed.
            /// </summary>
            RECDT_AUTO_BY_FILE_NAME = 11,  ///<根据传入的文件名自动判断保存文件格式
            RECDT_PRIVATE_MP4 = 12,        ///<私有MP4格式
            RECDT_MP4 = 13,                ///<MP4格式
            RECDT_MOV = 14,                ///<MOV
            RECDT_ASF = 15,                ///<ASF格式
            /// <summary>
            /// For the non-private formats, the framerate passed to VSNET_ClientRecordBegin must be
            /// set and must not exceed 50.
            /// </summary>
            RECDT_AVI = 16                 ///<AVI格式       
        }
        /// <summary>
        ///初始化SDK,启动时调用
        /// </summary>
        /// <param name="m_nMessage"></param>
        /// <param name="m_hWnd"></param>
        /// <param name="pCallback"></param>
        /// <param name="context"></param>
        /// <param name="key"></param>
        /// <returns>参数小于0，表示设置失败，等于0表示成功</returns>
       [DllImport(dllPath)]
        public static extern int VSNET_ClientStartup(uint m_nMessage, IntPtr m_hWnd,
         MessageCallBack pCallback, IntPtr context, IntPtr key);

       /// <summary>
       /// 设置等待数据流时间
       /// </summary>
       /// <param name="m_waitnum">每尝试一次长等待的，增加的等待数据时间(1s = 16)</param>
       /// <param name="m_trynum">长等待的尝试次数</param>
       /// <returns></returns>
       [DllImport(dllPath)]
       public static extern int VSNET_ClientWaitTime(int m_waitnum = 6, int m_trynum = 3);


        /// <summary>
        /// SDK反初始化，系统退出时调用
        /// </summary>
        /// <returns></returns>
        [DllImport(dllPath)]
        public static extern int VSNET_ClientCleanup();

        //连接视频服务器
        /// <summary>
        /// 连接远端网络设备
        /// </summary>
        /// <param name="m_url">URL地址,DShow设备则为设备的描述名</param>
        /// <param name="m_pChaninfo">客户端通道信息</param>
        /// <param name="wserport">web服务器端口，没有可填0</param>
        /// <param name="streamtype">码流类型</param>
        /// <returns>返回-1表示创建失败，大于—表示创建的实例句柄号</returns>
        [DllImport(dllPath)]
        public static extern int VSNET_ClientStart([MarshalAs(UnmanagedType.LPStr)] string m_url,
                  ref CHANNEL_CLIENTINFO m_pChaninfo, short wserport = 3000, int streamtype = 0);

        //断开视频服务器
        /// <summary>
        /// 使客户端实例不在处理远端网络设备的媒体流
        /// </summary>
        /// <param name="hHandle">VSNET_ClientStart返回的实例句柄号</param>
        /// <returns></returns>
        [DllImport(dllPath)]
        public static extern int VSNET_ClientStop(int hHandle);

        /// <summary>
        /// 设置视频延迟时
        /// </summary>
        /// <param name="hHandle"></param>
        /// <param name="delaytime"></param>
        /// <returns></returns>
        [DllImport(dllPath)]
        public static extern int VSNET_ClientSetDelayTime(int hHandle, int delaytime);

        //视频显示窗口
        /// <summary>
        /// 在设定的窗口上显示视频
        /// </summary>
        /// <param name="hHandle">设置显示窗口的句柄号</param>
        /// <param name="bsplit"></param>
        /// <returns></returns>
        [DllImport(dllPath)]
        public static extern int VSNET_ClientStartView(int hHandle, int bsplit);

        //停止视频窗口的播放
        /// <summary>
        /// 暂停视频窗口的播放
        /// </summary>
        /// <param name="hHandle">连接视屏服务器时，传回的句柄号</param>
        /// <returns>返回值为布尔型,true表示成功，false表示失败</returns>
        [DllImport(dllPath)]
        public static extern bool VSNET_ClientStopView(int hHandle);

        ////设置实时图像与温度图像转换
        /// <summary>
        ///  设置实时图像与温度图像转换
        /// </summary>
        /// <param name="hHandle">连接视屏服务器时，传回的句柄号</param>
        /// <param name="bShow">如果为Ture，显示图像，为False则显示视频</param>
        /// <returns>返回值为布尔型,true表示成功，false表示失败</returns>
        [DllImport(dllPath)]
        public static extern bool VSNET_ClientSetImageShow(int hHandle, bool bShow);

        //设置显示窗口的句柄号
        /// <summary>
        /// 设置显示窗口的句柄号
        /// </summary>
        /// <param name="hHandle">视频服务器的登陆句柄</param>
        /// <param name="hWnd">需要显示的窗口句柄</param>
        /// <returns></returns>
        [DllImport(dllPath)]
        public static extern bool VSNET_ClientSetWnd(int hHandle, IntPtr hWnd);

        /// <summary>
        /// The method name is used as the export name, so its spelling must stay exactly as it is.
        /// rect is passed as a raw pointer, and nothing here states the layout the library expects
        /// behind it.
        /// </summary>
        [DllImport(dllPath)]
        public static extern bool VSNET_ClientRefrenshWnd(int hHandle, IntPtr rect);

        //获取远端视频的原始大小
        /// <summary>
        /// 获取远端视频的原始大小
        /// </summary>
        /// <param name="hHandle">连接视屏服务器时，传回的句柄号</param>
        /// <param name="m_pWidth">回传的视频宽度</param>
        /// <param name="m_pHeight">回传的视频高度</param>
        /// <returns>返回值大于0表示当前网络设备已经建立了视频数据传输过程，否则表示还没有创建实时视频传输通道</returns>
        [DllImport(dllPath)]
        public static extern int VSNET_ClientGetVideoSize(int hHandle, ref UInt32 m_pWidth, ref UInt32 m_pHeight);

        //绘图函数
        /// <summary>
        /// 用户自定义绘图回调
        /// </summary>
        /// <param name="hHandle">连接视屏服务器时，传回的句柄号</param>
        /// <param name="callback">回调函数</param>
        /// <param name="context">用户user泛型数据</param>
        /// <returns>返回值小于0，表示设置失败，等于0表示成功</returns>
        [DllImport(dllPath)]
        public static extern int VSNET_ClientDrawCallBack(int hHandle, Drawcallback callback, IntPtr context);

        /// <summary>
        /// 窗口截图
        /// </summary>
        /// <param name="hHandle">连接视屏服务器时，传回的句柄号</param>
        /// <param name="pCallback">显示窗口调用的回调函数</param>
        /// <param name="context">用户user泛型数据</param>
        /// <returns></returns>
        [DllImport(dllPath)]
        public static extern int VSNET_ClientShowcallback(int hHandle, ShowCallBack pCallback, IntPtr context);

        #region 截图

        /// <summary>
        /// 截取视频图。
        /// </summary>
        /// <param name="hHandle">连接视屏服务器时，传回的句柄号</param>
        /// <param name="m_filename">截图保存的完整路径。指向截图文件存放的密文和图片文件名的指针。以"\0"做结尾的字符串</param>
        /// <returns>大于0实时截图成功，其它值表示出错</returns>
        [DllImport(dllPath)]
        public static extern int VSNET_ClientCapturePicture(int hHandle,
            [MarshalAs(UnmanagedType.LPStr)] string m_filename);

        #endregion

        #region  原始图像

        /// <summary>
        /// 连续获取JEGP图像
        /// </summary>
        /// <param name="m_sername">服务器名</param>
        /// <param name="m_url"></param>
        /// <param name="m_username"></param>
        /// <param name="m_password"></param>
        /// <param name="wserport">服务器端口</param>
        /// <param name="callback">回调数据</param>
        /// <param name="userdata"></param>
        /// <returns>返回值小于等于0表示失败，大于0表示成功。 注意！这里失败的可能需要调用者自行释放由此标志创建的Web通道或设备通道</returns>
        [DllImport(dllPath)]
        public static extern int VSNET_ClientJpegCapStart(
            [MarshalAs(UnmanagedType.LPStr)] string m_sername,
            [MarshalAs(UnmanagedType.LPStr)] string m_url,
            [MarshalAs(UnmanagedType.LPStr)] string m_username,
            [MarshalAs(UnmanagedType.LPStr)] string m_password,
            short wserport,
            JpegDataCallBack callback,
            IntPtr userdata);

        /// <summary>
        /// 单帧方式获取JEGP图像
        /// </summary>
        /// <param name="hHandle">连接视屏服务器时，传回的句柄号</param>
        /// <param name="m_ch">视频通道</param>
        /// <param name="m_quality">抓取图像的压缩质量因子</param>
        /// <returns>返回值小于等于0表示失败，大于0表示成功。 注意！这里失败的可能需要调用者自行释放由此标志创建的Web通道或设备通道</returns>
        [DllImport(dllPath)]
        public static extern int VSNET_ClientJpegCapSingle(int hHandle, int m_ch, int m_quality);

        /// <summary>
        /// 停止原始图片抓取
        /// </summary>
        /// <param name="hHandle">连接视屏服务器时，传回的句柄号</param>
        /// <returns>返回值小于等于0表示失败，大于0表示成功。 注意！这里失败的可能需要调用者自行释放由此标志创建的ain调用的句柄</returns>
        [DllImport(dllPath)]
        public static extern int VSNET_ClientJpegCapStop(int hHandle);

        #endregion

        //服务器登录

        //设置服务器登录参数
        /// <summary>
        /// 设置服务器登录参数 
        /// 需要在VSNET_MessageOpen之前调用
        /// </summary>
        /// <param name="m_sername">视频服务器名称</param>
        /// <param name="m_url">视频服务器的IP地址</param>
        /// <param name="m_username">视频服务器的登陆帐户</param>
        /// <param name="m_password">视频服务器的登陆密码</param>
        /// <param name="wserport">视频服务器通讯端口号</param>
        /// <returns></returns>
        [DllImport(dllPath)]
        public static extern int VSNET_ClientSaveServerPara(
                    [MarshalAs(UnmanagedType.LPStr)] string m_sername,
                    [MarshalAs(UnmanagedType.LPStr)] string m_url,
                    [MarshalAs(UnmanagedType.LPStr)] string m_username,
                    [MarshalAs(UnmanagedType.LPStr)] string m_password,
                    UInt16 wserport);


        /// <summary>
        /// 以默认端口设置服务参数
        /// </summary>
        /// <param name="m_sername"></param>
        /// <param name="m_url"></param>
        /// <param name="m_username"></param>
        /// <param name="m_password"></param>
        /// <param name="wserport"></param>
        /// <returns></returns>
        [DllImport(dllPath)]
        public static extern int VSNET_ClientDefaultPara(
                    [MarshalAs(UnmanagedType.LPStr)] string m_sername,
                    [MarshalAs(UnmanagedType.LPStr)] string m_url,
                    [MarshalAs(UnmanagedType.LPStr)] string m_username,
                    [MarshalAs(UnmanagedType.LPStr)] string m_password,
                    UInt16 wserport);

        //登录视频服务器
        /// <summary>
        /// 登录视频服务器
        /// </summary>
        /// <param name="sername">服务器名称</param>
        /// <param name="url">网络服务器的ip</param>
        /// <param name="username">网络服务器登陆的用户名</param>
        /// <param name="password">网络服务器登陆的密码</param>
        /// <param name="serport">网络服务器端口号</param>
        /// <returns></returns>
        [DllImport(dllPath)]
        public static extern int VSNET_ClientMessageOpen([MarshalAs(UnmanagedType.LPStr)] string sername,
                    [MarshalAs(UnmanagedType.LPStr)] string url,
                    [MarshalAs(UnmanagedType.LPStr)] string username,
                    [MarshalAs(UnmanagedType.LPStr)] string password,
                    UInt16 serport);

        //发送消息
        /// <summary>
        /// 消息交互实现消息机制，主要实现设备的命令、配置操作
        /// </summary>
        /// <param name="hHandle"></param>
        /// <param name="opt"></param>
        /// <param name="ch"></param>
        /// <param name="param1"></param>
        /// <param name="param2"></param>
        /// <param name="param3"></param>
        /// <returns></returns>
        [DllImport(dllPath)]
        public static extern int VSNET_ClientMessageOpt(int hHandle,
                    int opt,
                    int ch,
                    IntPtr param1,
                    IntPtr param2,
                    IntPtr param3);

        //注销退出
        /// <summary>
        /// 退出登录，可进行切换设备使用
        /// </summary>
        /// <param name="hHandle">连接时间服务器时候返回的句柄</param>
        /// <returns></returns>
        [DllImport(dllPath)]
        public static extern int VSNET_ClientMessageClose(int hHandle);

        #region 电子放大

        /// <summary>
        ///设置数字缩放
        /// </summary>
        /// <param name="hHandle"></param>
        /// <param name="pRect">放大区域矩形结构体</param>
        /// <param name="bEnable">放大：true 缩小：false</param>
        /// <returns></returns>
        [DllImport(dllPath)]
        public static extern int VSNET_ClientSetZoomRect(int hHandle, ref VSNETRECT pRect, bool bEnable);

        #endregion

        /// <summary>
        /// 固件升级
        /// </summary>
        /// <param name="m_url"></param>
        /// <param name="m_username"></param>
        /// <param name="m_password"></param>
        /// <param name="m_filename"></param>
        /// <param name="m_hEndEvent"></param>
        /// <param name="wserport"></param>
        /// <param name="m_sername"></param>
        /// <returns></returns>
        [DllImport(dllPath)]
        public static extern IntPtr VSNET_ClientUpdateStart(String m_url,
            String m_username,
            String m_password,
            String m_filename,
            IntPtr m_hEndEvent,
            ushort wserport,
            String m_sername);

        /// <summary>
        /// 停止固件升级
        /// </summary>
        /// <param name="hHandle"></param>
        /// <returns></returns>
        [DllImport(dllPath)]
        public static extern int VSNET_ClientUpdateStop(IntPtr hHandle);

        #region 设置测温范围
        /// <summary>
        /// 设置温度上下限
        /// </summary>
        /// <param name="hHandle">连接视屏服务器时，传回的句柄号</param>
        /// <param name="widthTemperature">设置测温区间的结构体</param>
        /// <returns></returns>
        [DllImport(dllPath)]
        public static extern int VSNET_ClientSetTempSpan(int hHandle, ref DEV_TEMP_SPAN widthTemperature);


        /// <summary>
        /// 设置伪彩色色调
        /// </summary>
        /// <param name="hHandle">连接视屏服务器时，传回的句柄号</param>
        /// <param name="enMode">伪彩色色调</param>
        /// <returns></returns>
        [DllImport(dllPath)]
        public static extern int VSNET_ClientSetPaletteMode(int hHandle, DEV_PALETTE_MODE enMode);

        #endregion

        /// <summary>
        /// 注册温度回调函数
        /// </summary>
        /// <param name="hHandle">连接视屏服务器时，传回的句柄号</param>
        /// <param name="pCallBack">温度回调函数</param>
        /// <param name="context">用户user泛型数据</param>
        /// <returns></returns>
        [DllImport(dllPath)]
        public static extern int VSNET_ClientRegTempCallBack(int hHandle, TempCallBack pCallBack, IntPtr context);

        #region （双光）图像融合
        /// <summary>
        /// 开始双光图像融合
        /// </summary>
        /// <param name="hMainHandle">主视频连接时返回的句柄</param>
        /// <param name="hSubHandle">子视频连接时返回的句柄</param>
        /// <returns></returns>
        [DllImport(dllPath)]
        public static extern int VSNET_ClientFuseStart(int hMainHandle, int hSubHandle);

        /// <summary>
        /// 停止图像融合
        /// </summary>
        /// <param name="hHandle"></param>
        /// <returns></returns>
        [DllImport(dllPath)]
        public static extern int VSNET_ClientFuseStop(int hHandle);

        /// <summary>
        /// 获取伪彩金调色板
        /// </summary>
        /// <param name="hHandle"></param>
        /// <param name="rgbdata"></param>
        /// <returns></returns>
        [DllImport(dllPath)]
        public static extern int VSNET_ClientGetPaletteColor(int hHandle, byte[] rgbdata);

        /// <summary>
        /// 设置融合强度
        /// </summary>
        /// <param name="hHandle"></param>
        /// <param name="byStrength">0~100</param>
        /// <returns></returns>
        [DllImport(dllPath)]
        public static extern int VSNET_ClientSetFusionStrength(int hHandle, byte byStrength);

        /// <summary>
        /// 设置融合水平偏移
        /// </summary>
        /// <param name="hHandle"></param>
        /// <param name="iOffset"></param>
        /// <returns></returns>
        [DllImport(dllPath)]
        public static extern int VSNET_ClientSetFusionOffsetHorz(int hHandle, int iOffset);

        /// <summary>
        /// 设置融合垂直偏移
        /// </summary>
        /// <param name="hHandle"></param>
        /// <param name="iOffset"></param>
        /// <returns></returns>
        [DllImport(dllPath)]
        public static extern int VSNET_ClientSetFusionOffsetVert(int hHandle, int iOffset);

        #endregion

        /// <summary>
        /// 讲当前view上图像保存为图片
        /// </summary>
        /// <param name="hHandle"></param>
        /// <param name="type"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        [DllImport(dllPath)]
        public static extern int VSNET_ClientCapture(int hHandle, FileType type, [MarshalAs(UnmanagedType.LPStr)] string fileName);

        /// <summary>
        /// 设置相机环境参数，大小气压，环境温度，湿度
        /// </summary>
        /// <param name="hHandle"></param>
        /// <param name="devInfo"></param>
        /// <returns></returns>
        [DllImport(dllPath)]
        public static extern int VSNET_ClientSetDevInfo(int hHandle, ref DEV_ENV_INFO devInfo);

        /// <summary>
        /// 设置双光融合模式
        /// </summary>
        /// <param name="hHandle"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        [DllImport(dllPath)]
        public static extern int VSNET_ClientSetFusionViewMode(int hHandle, EnumViewMode mode);

        /// <summary>
        /// 设置融合图片翻转
        /// </summary>
        /// <param name="hHandle"></param>
        /// <param name="fusionEffect"></param>
        /// <returns></returns>
        [DllImport(dllPath)]
        public static extern int VSNET_ClientSetFusionEffect(int hHandle, int fusionEffect);

        /// <summary>
        /// 设置温度光标参数
        /// </summary>
        /// <param name="hHandle"></param>
        /// <param name="penWidth"></param>
        /// <param name="cursorLen"></param>
        /// <param name="maxColor"></param>
        /// <param name="minColor"></param>
        /// <returns></returns>
        [DllImport(dllPath)]
        public static extern int VSNET_ClientSetTemperatureCorsorParam(int hHandle, int penWidth, int cursorLen, int maxColor, int minColor);

        /// <summary>
        /// 开始视频录制
        /// </summary>
        /// <param name="hHandle"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        [DllImport(dllPath)]
        public static extern int VSNET_ClientStartMp4Capture(int hHandle, [MarshalAs(UnmanagedType.LPStr)]string fileName);

        /// <summary>
        /// 结束视频录制
        /// </summary>
        /// <param name="handle"></param>
        /// <returns></returns>
        [DllImport(dllPath)]
        public static extern int VSNET_ClientStopMp4Capture(int handle);

        /// <summary>
        /// 暂停视频录制
        /// </summary>
        /// <param name="handle"></param>
        /// <returns></returns>
        [DllImport(dllPath)]
        public static extern int VSNET_ClientPauseMp4Capture(int handle);

        /// <summary>
        /// 从暂停状态继续录制
        /// </summary>
        /// <param name="handle"></param>
        /// <returns></returns>
        [DllImport(dllPath)]
        public static extern int VSNET_ClientMp4CaptureRestart(int handle);

        /// <summary>
        /// 开始录像
        /// </summary>
        /// <param name="hHandle"></param>
        /// <param name="fileName">文件全路径名，如果文件名后缀是".mp4"或者".private"，那么录像是保存为私有的MP4格式，录像回放需要安装客户端，不需要客户端获取SDK中的录像回放库：H264Play.dll。私有格式不可进行后期编辑。</param>
        /// <param name="filetype">文件类型</param>
        /// <param name="framerate">帧率，只在选择非私有定制的保存类型是需要设置，同时不能大于50</param>
        /// <returns></returns>
        [DllImport(dllPath)]
        public static extern int VSNET_ClientRecordBegin(int hHandle, [MarshalAs(UnmanagedType.LPStr)]string fileName, RecordType filetype, float framerate);

        /// <summary>
        /// 结束录像
        /// </summary>
        /// <param name="hHandle"></param>
        /// <returns></returns>
        [DllImport(dllPath)]
        public static extern int VSNET_ClientRecordEnd(int hHandle);

        /// <summary>
        /// With the default ANSI character set, the runtime binds this to CreateEventA. It returns
        /// IntPtr.Zero on failure. A non-zero handle is a kernel object owned by the caller, who
        /// must close it with CloseHandle when done.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern IntPtr CreateEvent(IntPtr pEventAttributes, bool bManualReset, bool LbInitialState,
            string lpName);

        /// <summary>
        /// WaitTime is in milliseconds, and -1 waits forever. The result is 0 when the object is
        /// signalled, 0x102 on timeout, and -1 (0xFFFFFFFF) on failure. Calling this on the UI
        /// thread freezes the window for the whole wait.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern int WaitForSingleObject(IntPtr hHandle, int WaitTime);
        #endregion
    }
}
