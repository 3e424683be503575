/*
 * Defines the numeric command IDs, data-format codes, palette and view options, and callback
 * signatures that the client exchanges with native camera code, plus one fixed-layout record for
 * history-photo metadata. Every enum member has an explicit integer value, because that integer,
 * not the name, is what crosses the boundary. Renumbering or reordering a member silently changes
 * which command or mode the device receives. The callback delegates describe what native code
 * hands back: search results, YUV plane pointers, temperature buffers, JPEG buffers, status
 * messages and a draw hook. The managed side reads that memory through the IntPtr arguments.
 */
using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace PCB_Client
{
    //摄像机参数
    public enum OPTION_COMMAND
    {
        /// <summary>
        /// The values run without gaps from 1 to 203, each naming one device request. Inserting an
        /// entry here instead of at the end would shift every later command to a different request.
        /// Per their comments, 1 and 3 each serve both reading and setting, so the direction is not
        /// part of the ID.
        /// </summary>
        MESSAGE_SERVERCHS		    = 1,			//设置或读取通道名称
        MESSAGE_CLEANALARM		    = 2,			//消除报警
        MESSAGE_CONNECTIP           = 3,			//设置或读取管道IP

        /// <summary>
        /// Reset and shutdown are one-shot commands with no matching read command.
        /// </summary>
        MESSAGE_CMD_RESET			= 4,			//重启
        MESSAGE_CMD_SHUTDOWN		= 5,			//关机

        /// <summary>
        /// Many commands come as adjacent read/write pairs, here read on 6 and write on 7. Code
        /// cannot rely on that order, because some pairs put the set first.
        /// </summary>
        MESSAGE_CMD_GETGLOBALPARAM	= 6,			//读取全局配置参数
        MESSAGE_CMD_SETGLOBALPARAM	= 7,			//设置全局配置参数

        MESSAGE_GETCHANNELPARAM		= 8,		    //读取管道参数
        MESSAGE_SETCHANNELPARAM		= 9,		    //设置管道参数

        MESSAGE_GETALARMPARAM		= 10,		    //读取报警参数
        MESSAGE_SETALARMPARAM		= 11,		    //设置报警参数

        MESSAGE_CMD_GETCHANNELOSD	= 12,		    //获取通道OSD显示
        MESSAGE_CMD_SETCHANNELOSD	= 13,		    //设置通道OSD显示

        /// <summary>
        /// These two act on the parameter set as a whole rather than on one group of settings, so
        /// they have no get/set partner.
        /// </summary>
        MESSAGE_CMD_SAVEPARA		= 14,		    //保存参数
        MESSAGE_CMD_PARAMDEFAULT	= 15,		    //参数恢复成出厂值

        MESSAGE_CMD_GETSERIAL		= 16,		    //获取串口波特率设置
        MESSAGE_CMD_SETSERIAL		= 17,		    //设置串口波特率（有效设置OSD叠加模式才能正确执行）

        MESSAGE_CMD_GETSYSTIME		= 18,		    //获取系统时间
        MESSAGE_CMD_SETSYSTIME		= 19,		    //设置系统时间

        MESSAGE_CMD_GETSERIALNO		= 20,		    //摄像头的序列号

        /// <summary>
        /// 21 checks a user name and password. 22 and 23 read and set the current user as separate
        /// IDs.
        /// </summary>
        MESSAGE_CMD_AFFIRMUSER		= 21,		    //验证用户名和密码
        MESSAGE_CMD_GETSYSUSER		= 22,		    //获取系统的当前用户名
        MESSAGE_CMD_SETSYSUSER		= 23,		    //设置系统的当前用户名

        MESSAGE_CMD_OUTPUTCTRL		= 24,		    //报警输出控制
        MESSAGE_CMD_TRANUART		= 25,		    //透明串口命令

        MESSAGE_CMD_OUTPUTSTATUS    = 26,		    //报警输出状态
        MESSAGE_CMD_EXDEVICESTATUS	= 27,		    //报警附件状态

        MESSAGE_CMD_PTZCMDFILE		= 28,		    //下载云台控制脚本文件
        MESSAGE_CMD_PTZCMDNAME		= 29,		    //通过脚本文件来执行当前管道云台的控制命令

        MESSAGE_CMD_CURSWITCHCHAN	= 30,			//获取当前管道

        MESSAGE_CMD_UDPPORT			= 31,			//设置或读取UDP端口

        /// <summary>
        /// This pair is reversed: 32 sets the timed reset and 33 reads it. Picking a command by
        /// adding one to a "get" value would be wrong here.
        /// </summary>
        MESSAGE_CMD_SETTIMEDRESET	= 32,			//设置定时重启
        MESSAGE_CMD_GETTIMEDRESET	= 33,			//获取定时重启参数

        /// <summary>
        /// 34 and 35 carry the same descriptions as 8 and 9 but are different IDs. Sending 8 where
        /// 34 is meant addresses a different parameter block.
        /// </summary>
        MESSAGE_CMD_GETSUBCHANNELPARAM      = 34,   //读取管道参数
        MESSAGE_CMD_SETSUBCHANNELPARAM      = 35,   //设置管道参数

        MESSAGE_CMD_STARTRECORDFILE         = 36,   //启动手动录像
        MESSAGE_CMD_STOPRECORDFILE          = 37,   //停止手动录像
        MESSAGE_CMD_CAPTUREJPEG             = 38,   //抓拍jpeg图片

        MESSAGE_CMD_GETDISKSTATE            = 39,   //共享磁盘状态

        MESSAGE_CMD_FORMATDISK              = 40,   //格式化磁盘

        MESSAGE_CMD_ENCKEYFRAME             = 41,   //请求一个编码关键帧

        MESSAGE_CMD_GETPPPOEPARAM           = 42,   //获取Pppoe参数
        MESSAGE_CMD_SETPPPOEPARAM           = 43,   //设置Pppoe参数

        MESSAGE_CMD_GETRECORDPARAM          = 44,   //获取录像参数
        MESSAGE_CMD_SETRECORDPARAM          = 45,   //设置录像参数

        MESSAGE_CMD_GETJPEGCAPPARAM         = 46,   //获取定时抓拍JPEG图像参数

        MESSAGE_CMD_SETJPEGCAPPARAM         = 47,   //设置定时抓拍JPEG图像参数

        MESSAGE_CMD_GETRECORDSTATUS	        = 48,	//读取录像状态

        MESSAGE_CMD_GETSENSORALARM	        = 49,	//读取子摄像机报警参数
        MESSAGE_CMD_SETSENSORALARM	        = 50,	//设置子摄像机报警参数

        /// <summary>
        /// The extended global parameters use IDs 51/52, separate from 6/7. The two forms are not
        /// interchangeable on the wire.
        /// </summary>
        MESSAGE_CMD_GETGLOBALPARAMEX        = 51,		//读取全局配置参数(扩展)
        MESSAGE_CMD_SETGLOBALPARAMEX        = 52,		//设置全局配置参数(扩展)

        MESSAGE_GETCHANNELPARAMEXNAME	    = 53,		//读取管道参数字符串
        MESSAGE_SETCHANNELPARAMEXNAME	    = 54,		//设置管道参数字符串

        MESSAGE_CMD_GETCDMAPARAM            = 55,		//获取cdma参数
        MESSAGE_CMD_SETCDMAPARAM            = 56,		//设置cdma参数

        MESSAGE_CMD_GETDDNSEXPARAM          = 57,       //获取动态域名参数扩展
        MESSAGE_CMD_SETDDNSEXPARAM          = 58,       //设置动态域名参数扩展

        MESSAGE_CMD_GETHUMITUREPRAM         = 59,       //获取温湿度
        MESSAGE_CMD_SETHUMITUREPRAM         = 60,       //设置温湿度 

        MESSAGE_CMD_GETSERIAL232            = 61,       //获取232串口参数
        MESSAGE_CMD_SETSERIAL232            = 62,       //设置232串口参数

        MESSAGE_CMD_SETALARMSMS             = 63,       //设置报警短信参数

        MESSAGE_CMD_GETALARMTYPE            = 64,       //获取报警类型
        MESSAGE_CMD_SETALARMTYPE            = 65,       //设置报警类型

        MESSAGE_CMD_GETDHCP                 = 66,       //获取Dhcp参数
        MESSAGE_CMD_SETDHCP                 = 67,       //设置Dhcp参数

        MESSAGE_CMD_GETFTP                  = 68,       //获取Ftp参数
        MESSAGE_CMD_SETFTP                  = 69,       //设置Ftp参数

        MESSAGE_CMD_GETUPNPCFG              = 70,       //获取Upnp参数
        MESSAGE_CMD_SETUPNPCFG              = 71,       //设置Upnp参数

        MESSAGE_CMD_GETUPNPSTATUS           = 72,       //获取Upnp状态

        MESSAGE_CMD_GETMAILCFG              = 73,       //获取邮件功能设置
        MESSAGE_CMD_SETMAILCFG              = 74,       //设置邮件功能设置

        MESSAGE_CMD_GETCCDPARAM             = 75,       //获取cmos参数
        MESSAGE_CMD_SETCCDPARAM             = 76,       //设置cmos参数

        MESSAGE_CMD_GETALARMFTPUPLOAD       = 77,       //获取报警联动上传FTP
        MESSAGE_CMD_SETALARMFTPUPLOAD       = 78,       //设置报警联动上传FTP

        MESSAGE_CMD_GETTIMERCAP             = 79,       //获取定时抓拍FTP上传
        MESSAGE_CMD_SETTIMERCAP             = 80,       //设置定时抓拍FTP上传

        /// <summary>
        /// 81 queries what the device supports. It is a read with no set counterpart.
        /// </summary>
        MESSAGE_CMD_GETSYSSUPPORTEX         = 81,     //获取设备能力

        MESSAGE_CMD_GETDVRSENSORALARM       = 82,       //获取dvr报警设置
        MESSAGE_CMD_SETDVRSENSORALARM       = 83,       //设置dvr报警设置

        MESSAGE_CMD_GETDVROTHERALARM        = 84,       //获取dvr其他报警设置
        MESSAGE_CMD_SETDVROTHERALARM        = 85,       //设置dvr其他报警设置

        MESSAGE_CMD_SETBKDISK               = 86,       //配置备份盘

        MESSAGE_CMD_GETSMARTINFO            = 87,       //硬盘smart信息

        MESSAGE_CMD_GETMNTNFS               = 88,       //获取网络硬盘信息
        MESSAGE_CMD_SETMNTNFS               = 89,       //设置网络硬盘信息

        MESSAGE_CMD_GETVIEWPARAM            = 90,       //获取视频参数
        MESSAGE_CMD_SETVIEWPARAM            = 91,       //设置视频参数

        MESSAGE_CMD_GETDVRUSER              = 92,       //获取dvr用户
        MESSAGE_CMD_SETDVRUSER              = 93,       //设置dvr用户

        MESSAGE_CMD_GETDVRCHANNELOSD        = 94,       //获取dvr通道OSD
        MESSAGE_CMD_SETDVRCHANNELOSD        = 95,       //设置dvr通道OSD

        MESSAGE_CMD_GETCHOOSEPTZ            = 96,       //获取云台是否开启
        MESSAGE_CMD_SETCHOOSEPTZ            = 97,       //设置云台是否开启

        MESSAGE_CMD_GETDVRDOUBLEBITS        = 98,       //获取Dvr双码率信息
        MESSAGE_CMD_SETDVRDOUBLEBITS        = 99,       //设置Dvr双码率信息

        /// <summary>
        /// 100 stands alone as a read, and the protocol pair that follows starts on the odd value
        /// 101.
        /// </summary>
        MESSAGE_CMD_GETSWITCHSCREENNAME     = 100,      //获取dvr管道名字
        MESSAGE_CMD_GETPROTOCOLPARAM        = 101,      //获取通道协议参数
        MESSAGE_CMD_SETPROTOCOLPARAM        = 102,      //设置通道协议参数

        MESSAGE_CMD_GETENCODETYPE           = 103,      //获取编码参数
        MESSAGE_CMD_SETENCODETYPE           = 104,      //设置编码参数

        MESSAGE_CMD_GETANALYSEOSD           = 105,      //获取分析OSD
        MESSAGE_CMD_SETANALYSEOSD           = 106,      //设置分析OSD

        MESSAGE_CMD_SETAUDIOBESTIR          = 107,      //设置音频比率
        MESSAGE_CMD_SETVIDEOENCMAP          = 108,      //设置视频编码映射

        MESSAGE_CMD_GETACTORS               = 109,      //获取个体数目

        /// <summary>
        /// From 110 to 115 each pair puts the set command first: 110 sets and 111 reads user state.
        /// </summary>
        MESSAGE_CMD_SETDVRUSERSTATE         = 110,      //设置用户状态
        MESSAGE_CMD_GETDVRUSERSTATE         = 111,      //获取用户状态
        MESSAGE_CMD_SETTHIRDENCODEPARA      = 112,      //设置第三码流参数
        MESSAGE_CMD_GETTHIRDENCODEPARA      = 113,      //获取第三码流参数
        MESSAGE_CMD_SETTHIRDENCODETYPE      = 114,      //设置第三编码类型
        MESSAGE_CMD_GETTHIRDENCODETYPE      = 115,      //获取第三编码类型
        MESSAGE_CMD_MAILTEST                = 116,      //邮件测试
        MESSAGE_CMD_SETPTZCTRLTIME          = 117,      //设置dvr不操作云台动作下SV回到预置点的时间
        MESSAGE_CMD_GETPTZCTRLTIME          = 118,      //获取dvr不操作云台动作下SV回到预置点的时间
        MESSAGE_CMD_GETDVRVOPARAM           = 119,      //获取视频输出参数扩展
        MESSAGE_CMD_SETDVRVOPARAM           = 120,      //设置视频输出参数扩展

        MESSAGE_CMD_GETRTSPPARAMEX          = 121,      //获取rtsp参数扩展
        MESSAGE_CMD_SETRTSPPARAMEX          = 122,      //设置rtsp参数扩展
        MESSAGE_CMD_GETVLCPARAM             = 123,      //获取vlc参数
        MESSAGE_CMD_SETVLCPARAM             = 124,      //设置vlc参数

        MESSAGE_CMD_GETNTPPARAM             = 125,      //获取Ntp服务器参数
        MESSAGE_CMD_SETNTPPARAM             = 126,      //设置Ntp服务器参数

        MESSAGE_CMD_GETBKDISK               = 127,      //获取备份盘

        MESSAGE_CMD_GETTIMEZONE             = 128,      //读取时区
        MESSAGE_CMD_SETTIMEZONE             = 129,      //设置时区

        MESSAGE_CMD_GETVCAABILITY           = 130,      //查询通道VCA能力

        MESSAGE_CMD_GETCHANNELOSD_EX        = 131,      //获取通道OSD显示扩展
        MESSAGE_CMD_SETCHANNELOSD_EX        = 132,      //设置通道OSD显示扩展

        MESSAGE_CMD_GETFLASHINFO            = 133,      //获取FLASH PAGE信息

        /// <summary>
        /// 134/135 have the same descriptions as 128/129 but are distinct IDs. The timezone form
        /// used decides which of the two pairs is sent.
        /// </summary>
        MESSAGE_CMD_GETEXACTTIMEZONE        = 134,      //读取时区
        MESSAGE_CMD_SETEXACTTIMEZONE        = 135,      //设置时区

        //7.5
        MESSAGE_CMD_DIARY_DEL               = 136,
        MESSAGE_CMD_GETUPNPPORTINFO         = 137,
        MESSAGE_CMD_GETRECORDSTREAMTYPE     = 138,
        MESSAGE_CMD_SETRECORDSTREAMTYPE     = 139,
        MESSAGE_CMD_GETWIFIMODE             = 140,
        MESSAGE_CMD_SETWIFIMODE             = 141,
        MESSAGE_CMD_GETALARMSHORTMSGPARAM   = 142,
        MESSAGE_CMD_SETALARMSHORTMSGPARAM   = 143,
        MESSAGE_CMD_GETNETERRORPARAM        = 144,
        MESSAGE_CMD_SETNETERRORPARAM        = 145,
        MESSAGE_CMD_GETDISKSELECTPARAM      = 146,
        MESSAGE_CMD_SETDISKSELECTPARAM      = 147,
        MESSAGE_CMD_GETDAYNIGHTPARAM        = 148,
        MESSAGE_CMD_SETDAYNIGHTPARAM        = 149,
        //7.7
        MESSAGE_CMD_GETVIDEOINTYPE          = 150,
        MESSAGE_CMD_SETVIDEOINTYPE          = 151,
        MESSAGE_CMD_DSPVERSION              = 152,
        
        /// <summary>
        /// 153 sets and 154 reads sensor parameters according to device type. The set again comes
        /// first.
        /// </summary>
        MESSAGE_CMD_SETSENSORPARAM_DEVTYPE  = 153,		//根据不同的设备类型，设置参数
        MESSAGE_CMD_GETSENSORPARAM_DEVTYPE  = 154,      //根据不同的设备类型，读取参数

        /// <summary>
        /// The IPv6 pair also puts set (155) before get (156).
        /// </summary>
        MESSAGE_CMD_SET_IPV6_CFG            = 155,
        MESSAGE_CMD_GET_IPV6_CFG            = 156,
        
        MESSAGE_CMD_GET_COLORPALETTE        = 157,      //获取伪彩
        MESSAGE_CMD_SET_COLORPALETTE        = 158,      //设置伪彩

        MESSAGE_CMD_GET_TEMPPARAM           = 159,      //获取测温参数
        MESSAGE_CMD_SET_TEMPPARAM           = 160,      //设置测温参数

        MESSAGE_CMD_GET_AGCPARAM            = 161,      //获取AGC
        MESSAGE_CMD_SET_AGCPARAM            = 162,      //设置AGC

        /// <summary>
        /// 163 triggers non-uniform correction directly and has no read counterpart.
        /// </summary>
        MESSAGE_CMD_SET_FFCCTRL             = 163,      //非均匀校正

        MESSAGE_CMD_GET_CAPTURETYPE         = 164,      //获取捕获参数
        MESSAGE_CMD_SET_CAPTURETYPE         = 165,      //设置捕获参数

        MESSAGE_CMD_GET_TEMPCALIBPARAM      = 166,      //获取测温异常修正参数
        MESSAGE_CMD_SET_TEMPCALIBPARAM      = 167,      //设置测温异常修正参数

        MESSAGE_CMD_GET_TAUGAINMODE         = 168,      //获取Gain模式
        MESSAGE_CMD_SET_TAUGAINMODE         = 169,      //设置Gain模式

        /// <summary>
        /// 170 only reads the temperature values of points and frames, so there is no matching set
        /// command.
        /// </summary>
        MESSAGE_CMD_GET_GETTEMPVALUE        = 170,      //获取点边框温度值

        MESSAGE_CMD_GET_IMAGEFUSEPARAM      = 171,      //获取融像参数
        MESSAGE_CMD_SET_IMAGEFUSEPARAM      = 172,      //设置融像参数

        MESSAGE_CMD_GET_IMAGEFUSEOFFSET     = 173,      //获取融像偏移值
        MESSAGE_CMD_SET_IMAGEFUSEOFFSET     = 174,      //设置融像偏移值

        /// <summary>
        /// Entries 175 through 188 carry the MESSSGE_ prefix, and code must refer to them by that
        /// exact spelling.
        /// </summary>
        MESSSGE_CMD_GET_OSDPARAM            = 175,      //获取视频OSD叠加参数
        MESSSGE_CMD_SET_OSDPARAM            = 176,      //设置视频OSD叠加参数

        MESSSGE_CMD_GET_IROSDPARAM          = 177,      //获取红外图像OSD参数
        MESSSGE_CMD_SET_IROSDPARAM          = 178,      //设置红外图像OSD参数

        MESSSGE_CMD_GET_REGIONTEMPPARAM     = 179,      //获取分区测温参数
        MESSSGE_CMD_SET_REGIONTEMPPARAM     = 180,      //设置分区测温参数

        MESSSGE_CMD_GET_REGIONTEMPALARM     = 181,      //获取分区测温报警值
        MESSSGE_CMD_SET_REGIONTEMPALARM     = 182,      //设置分区测温报警值

        /// <summary>
        /// 183 reads the measured region temperature values. It is separate from 179, which reads
        /// the region configuration, even though both descriptions match.
        /// </summary>
        MESSSGE_CMD_GET_GETREGIONTEMPVALUE  = 183,      //获取分区测温参数

        MESSSGE_CMD_GET_VIDEOOUTMODE        = 184,      //获取视频输出模式
        MESSSGE_CMD_SET_VIDEOOUTMODE        = 185,      //设置视频输出模式

        /// <summary>
        /// 186 returns a whole temperature matrix rather than a single setting.
        /// </summary>
        MESSSGE_CMD_GET_GETTEMPDATA         = 186,      //获取温度矩阵

        MESSSGE_CMD_GET_GLOBALTEMPALARM     = 187,      //获取全局报警
        MESSSGE_CMD_SET_GLOBALTEMPALARM     = 188,      //设置全局报警

        MESSAGE_CMD_GET_MSXENABLE           = 189,   //获取Msx enable
        MESSAGE_CMD_SET_MSXENABLE           = 190,      //设置Msx enable
        MESSAGE_CMD_GET_MSXSTRENGTH         = 191,    //获取Msx强度
        MESSAGE_CMD_SET_MSXSTRENGTH         = 192,     //设置Msx 强度
        MESSAGE_CMD_GET_MSXDISTANCE         = 193,     //获取Msx距离
        MESSAGE_CMD_SET_MSXDISTANCE         = 194,    //设置Msx距离
        MESSAGE_CMD_GET_PIXLECOORD          = 195,     //获取像素坐标
        MESSAGE_CMD_SET_PIXLECOORD          = 196,    //设置像素坐标
        MESSAGE_CMD_GET_ISOTHERM            = 197,     //获取等温线
        MESSAGE_CMD_SET_ISOTHERM            = 198,     //设置等温线
        MESSAGE_CMD_GET_REGIONTEMPINFOLIST  = 199,

        MESSAGE_CMD_GET_IRSWITCH          = 200,        //获取红外灯开关
        MESSAGE_CMD_SET_IRSWITCH          = 201,        //设置红外灯开关
        /// <summary>
        /// Alarm highlighting is switched by two separate commands, 202 for on and 203 for off,
        /// instead of a set command with a value.
        /// </summary>
        MESSAGE_CMD_TEMPALARM_LIGHT_ON    = 202,       // 高温报警高亮开关，开
        MESSAGE_CMD_TEMPALARM_LIGHT_OFF   = 203,      // 高温报警高亮开关，关

        /// <summary>
        /// This is one above the highest real command (203), so a check such as value &gt; 0
        /// &amp;&amp; value &lt; MESSAGE_CMD_MAX accepts exactly the defined IDs.
        /// </summary>
        MESSAGE_CMD_MAX                   = 204,      

    };

    //历史图片
    [StructLayout(LayoutKind.Sequential)]
    public struct PHOTO_TXT
    {
        /// <summary>
        /// This is an inline 64-character buffer under the default ANSI struct charset. Longer
        /// names are cut to 63 characters plus the terminator.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string filename;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string version;
        /// <summary>
        /// With default packing, the two 64-byte strings and this Int32 occupy 132 bytes. Four
        /// bytes of padding follow so the first Double starts at offset 136, which makes the struct
        /// 168 bytes.
        /// </summary>
        public Int32 side;
        public Double distance;
        public Double current;
        public Double voltage;
        public Double ambtemp;
    };

    //摄像机采集的数据类型
    public enum RawDataType
    {
        /// <summary>
        /// A raw value maps to Celsius as (raw − 1000) / 10. For example, 1253 gives (1253 − 1000)
        /// / 10 = 25.3 °C, and 900 gives −10.0 °C.
        /// </summary>
        RAWDATATYPE_NORMAL        =0,           //Y中低16bit为温度值，单位为摄氏度*10+1000
        /// <summary>
        /// Values 1–3 select a format tied to a particular thermal imager, so the value must match
        /// the connected camera for the data to decode.
        /// </summary>
        RAWDATATYPE_TLINER_IRAY   =1,           //TLINER系列数据格式， IRAY 热像仪
        RAWDATATYPE_TLINER_P3     =2,           //TLINER系列数据格式， P3 热像仪
        RAWDATATYPE_TLINER_AD15   =3,           //TLINER系列数据格式， ad热像仪
    };

    //设备搜索回调
    public delegate void SearchDeviceCallBack(int devtype, string m_sername, string m_url, IntPtr m_mac, ushort m_webport, ushort m_localport, string m_submask, string m_getway, string m_multiip, string m_dns, ushort m_multiport, int channel);

    //视频显示回调
    public delegate void ShowCallBack(IntPtr m_y, IntPtr m_u, IntPtr m_v, int stridey, int strideuv, int width, int height, IntPtr context);

    //温度数据回调
    public delegate void TempCallBack(IntPtr fTemperature, uint uWidth, uint uHeight, IntPtr context);

    //同步操作类型
    public enum SyncAction
    {
        /// <summary>
        /// The integer value is what gets passed along, so the order of these members is fixed.
        /// </summary>
        Add = 0,
        Delete = 1,
        Move = 2,
        Select = 3,
        AddFromConfig = 4,
    };

    //缩略图选项
    public enum ThumbnailOptions
    {
        /// <summary>
        /// The values are powers of two so options can be OR-ed together, for example InMemoryOnly
        /// | ThumbnailOnly = 10. There is no [Flags] attribute, so combined values print as plain
        /// numbers.
        /// </summary>
        None = 0,
        BiggerSizeOk = 1,
        InMemoryOnly = 2,
        IconOnly = 4,
        ThumbnailOnly = 8,
        InCacheOnly = 16,
    };

    //录像结束原因
    public enum RecordResult
    {
        /// <summary>
        /// 0 marks a normal end, as opposed to 1 for timeout and 2 for error.
        /// </summary>
        end = 0,
        timeout = 1,
        error = 2,
    };

    //本地录像状态(消息5001的lParam)
    public enum LocalVideoMode
    {
        /// <summary>
        /// These values arrive as lParam of message 5001. 0 means no status and 1–3 are the named
        /// error conditions. 4 is an event sent when a frame is written, not an error.
        /// </summary>
        LOCAL_VIDEO_ASSISTANT_STATUS_NULL = 0,
        LOCAL_VIDEO_ASSISTANT_STATUS_ERR_OVER_500M = 1,
        LOCAL_VIDEO_ASSISTANT_STATUS_ERR_OVER_SECONDS = 2,
        LOCAL_VIDEO_ASSISTANT_STATUS_ERR_OVER_FRAMENUMBER = 3,
        LOCAL_VIDEO_EVENT_WRITE_FRAME = 4,
    };

    //温度信息类型
    public enum IrTempEnum
    {
        /// <summary>
        /// These values select which temperature figure is meant: the whole image, the mouse
        /// position, the center, or a region.
        /// </summary>
        Total = 0,
        Mouse = 1,
        Center = 2,
        Region = 3,
    };

    //等温线报警类型，与 TS_THRESHOLD_TYPE 取值相同
    public enum IsothermType
    {
        /// <summary>
        /// The values mirror TS_THRESHOLD_TYPE one for one, so a cast between the two keeps its
        /// meaning. For example, ABOVE = 2 matches THRES_TYPE_ABOVE, which tests a temperature
        /// above upper_limit*10.
        /// </summary>
        UNDER = 0,
        BETWEEN = 1,
        ABOVE = 2,
        OUTSIDE = 3,
    };

    //测温区域形状
    public enum RegionType
    {
        /// <summary>
        /// Ponit (1) marks a single-point area and Rectangle (0) a box area.
        /// </summary>
        Rectangle = 0,
        Ponit = 1,
    };

    //照片原始数据类型(IR_SDK_GetRawDataType)
    public enum EnumRawDataType
    {
        /// <summary>
        /// This is the only member, so 0 is the only defined raw data type here.
        /// </summary>
        EnumRawDataType_TempAndPseudoData = 0,
    };

    //消息回调：wParam 1 为连接状态(lParam 0 已连接)，5001 本地录像状态，5002 解码错误
    public delegate void MessageCallBack(int hHandle, int wParam, int lParam, IntPtr context);

    //JPEG数据回调
    public delegate void JpegDataCallBack(int hHandle, int m_ch, IntPtr pBuffer, int size, IntPtr userdata);

    //叠加绘制回调
    public delegate void Drawcallback(int hHandle, IntPtr hDc, IntPtr context);

    //设备调色板
    public enum DEV_PALETTE_MODE
    {
        /// <summary>
        /// These values select the palette the device renders with.
        /// </summary>
        DEV_PALETE_WHITEHOT = 0,
        DEV_PALETE_FUSION = 1,
        DEV_PALETE_RAINBOW = 2,
    };

    //融合显示模式
    public enum EnumViewMode
    {
        /// <summary>
        /// 0 shows the fused image and 1 shows the visible-light view.
        /// </summary>
        EN_MODE_FUSION = 0,
        EN_MODE_VIS = 1,
    };

    //抓拍文件类型
    public enum FileType
    {
        /// <summary>
        /// EN_FT_ is the only member, with value 0.
        /// </summary>
        EN_FT_ = 0,
    };

    //融合效果
    public enum FusionEffect
    {
        /// <summary>
        /// These values select how the fused image is rendered: by heat or by contour.
        /// </summary>
        FUSION_EFFECT_HOT = 0,
        FUSION_EFFECT_CONTOUR = 1,
    };
}
