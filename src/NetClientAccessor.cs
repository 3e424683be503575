/*
 * Wraps the native video client SDK for one device: an HD stream on channel 0, an IR stream on
 * channel 1, a command channel and a JPEG capture stream, each tracked by an integer handle that
 * is -1 when not open. The static NetClientStartup and NetClientCleanup bracket the SDK as a
 * whole. The callbacks given to the constructor are handed to the SDK when streams start or when
 * display and temperature callbacks are registered. Fusion, palette, recording and capture calls
 * act on the IR handle, parameter and alarm commands go through the handle opened by
 * ClientMessageOpen, and zoom acts on the HD handle. Most native calls report failure as 0, while
 * command-channel calls count only a return of 1 as success.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Linq.Expressions;
using System.Windows;
using System.IO;
using PCB_Client.ChildWindow;

namespace PCB_Client
{
    public class NetClientAccessor
    {
        /// <summary>
        /// Keeping the callbacks in fields holds the delegates reachable for this object's
        /// lifetime, which matters because native code may still call them after registration.
        /// </summary>
        public NetClientAccessor(DeviceModel device, MessageCallBack hdMessageCallback, MessageCallBack irMessageCallback, JpegDataCallBack jpegDataCallback,
                                ShowCallBack hdShowCallback, ShowCallBack irShowCallback, TempCallBack tempCallback)
        {
            this.device = device;
            this.hdMessageCallback = hdMessageCallback;
            this.irMessageCallback = irMessageCallback;
            this.jpegDataCallback = jpegDataCallback;
            this.hdShowCallback = hdShowCallback;
            this.irShowCallback = irShowCallback;
            this.tempCallback = tempCallback;
        }
        public static bool NetClientStartup()
        {
            // WM_COMMAND is passed as the message id; a return of 0 means startup failed, and the
            // wait-time setting is then skipped.
            int ret = NetClientSdkDll.VSNET_ClientStartup((uint)WM_COMMAND, IntPtr.Zero, null, IntPtr.Zero, IntPtr.Zero);
            if (ret == 0)
            {
                return false;
            }
            NetClientSdkDll.VSNET_ClientWaitTime(3, 1);
            return true;
        }
        public static bool NetClientCleanup()
        {
            int ret = NetClientSdkDll.VSNET_ClientCleanup();
            if (ret == 0)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Only probes whether a message channel can be opened; the channel is closed again.
        /// </summary>
        public static bool NetClientTestNet(string ip, UInt16 port)
        {
            String sername = "video server";
            String user = "888888";
            String psd = "888888";
            String tmpServerIP = ip;
            UInt16 tmpServerPort = port;
            // Any handle of 0 or below counts as unreachable. The server name and credentials are
            // the same fixed values that every connection method here uses.
            int handle = NetClientSdkDll.VSNET_ClientMessageOpen(sername, tmpServerIP, user, psd, tmpServerPort);
            if (handle <= 0)
            {
                return false;
            }
            NetClientSdkDll.VSNET_ClientMessageClose(handle);
            return true;
        }
        /// <summary>
        /// 填充客户端通讯信息
        /// </summary>
        /// <param name="info"></param>
        public CHANNEL_CLIENTINFO GetClientInfo(string m_sername, string username,string password,
                                                int m_chanel,string url,int buffnum,bool playstart,MessageCallBack callback)
        {
            // No video or message window handles are set, so frames and messages reach the
            // application only through the callbacks. m_ch selects the channel: the callers pass 0
            // for HD and 1 for IR.
            var info = new CHANNEL_CLIENTINFO();
            info.m_sername = m_sername; // 服务器名
            info.m_username = username; // 用户名
            info.m_password = password; // 用户密码
            info.m_buffnum = buffnum; // 实时视频send错误的最大忍耐时间
            info.m_tranType = 3;
            info.m_ch = (byte)m_chanel; // 当前通道序号，若为2，表示在登录服务器端只打开2通道
            info.m_nChmsgid = 0; // 命令通信消息ID，若不为0则服务器端发送此类型的命令消息，在设定窗口m_hChMsgWnd中接收此消息
            info.m_playstart = (playstart) ? (ushort)1 : (ushort)0; // 视频下载服务器端显示是否开始
            info.url = url; //Ip地址  192.168.31.25:6601
            info.nColorKey = 0xFFFFFFFF;
            info.m_hVideohWnd = IntPtr.Zero; // 视频图像显示窗口句柄
            info.m_hChMsgWnd = IntPtr.Zero; // 命令消息接收窗口句柄
            info.context = IntPtr.Zero; // 设置回调函数的自定义参数
            info.messagecallback = callback;
            return info;
        }
        /// <summary>
        /// 视频服务启动
        /// </summary>
        /// <returns></returns>
        public bool StartVideoServer(CHANNEL_CLIENTINFO mainInfo ,ref int handle,int streamType)
        {
            // The native result goes into the caller's handle field whatever it is, and only -1
            // counts as failure.
            handle = NetClientSdkDll.VSNET_ClientStart(mainInfo.url,ref mainInfo, 3000, streamType);
            if (handle == -1)
            {
                return false;
            }
            return true;
        }
        public bool StartHdVideo()
        {
            String sername = "video server";
            String user = "888888";
            String psd = "888888";
            int channel = 0;
            String ip = device.Url;
            // HD stream on channel 0 with a buffnum of 45, reporting through the HD message
            // callback; the new handle is written straight into hdHandle.
            CHANNEL_CLIENTINFO info = GetClientInfo(sername, user, psd, channel, ip, 45, true, hdMessageCallback);
            return StartVideoServer(info, ref hdHandle, 0);
        }
        public bool StopHdVideo()
        {
            // Stops only an open handle and then resets it to -1, so repeated calls do nothing
            // more and still return true.
            if (hdHandle > 0)
            {
                NetClientSdkDll.VSNET_ClientStop(hdHandle);
                hdHandle = -1;
            }
            return true;
        }
        public bool StartIrVideo()
        {
            String sername = "video server";
            String user = "888888";
            String psd = "888888";
            int channel = 1;
            String ip = device.Url;
            CHANNEL_CLIENTINFO info = GetClientInfo(sername, user, psd, channel, ip, 15, true, irMessageCallback);
            return StartVideoServer(info, ref irHandle, 0);
        }
        public bool StopIrVideo()
        {
            if (irHandle > 0)
            {
                // Fusion is stopped before the IR stream itself is closed.
                NetClientSdkDll.VSNET_ClientFuseStop(irHandle);
                int num = NetClientSdkDll.VSNET_ClientStop(irHandle);
                // The temperature buffer from SetTempShow is freed only when the stop call
                // succeeds, under the same lock SetTempShow takes; irHandle is reset to -1 either
                // way.
                if (num != 0)
                {
                    lock (tempSpanIntPtrLock)
                    {
                        if (tempSpanIntPtr != IntPtr.Zero)
                        {
                            Marshal.FreeHGlobal(tempSpanIntPtr);
                            tempSpanIntPtr = IntPtr.Zero;
                        }
                    }
                }
                irHandle = -1;
            }
            return true;
        }
        /// <summary>
        /// Registers the HD display callback on the handle passed in, with no context pointer, and
        /// returns true whatever the native call returns.
        /// </summary>
        public bool SetHdShow(int hHandle)
        {
            NetClientSdkDll.VSNET_ClientShowcallback(hHandle, hdShowCallback, IntPtr.Zero);
            return true;
        }
        public bool SetIrShow(int hHandle)
        {
            NetClientSdkDll.VSNET_ClientShowcallback(hHandle, irShowCallback, IntPtr.Zero);
            return true;
        }
        public bool SetTempShow(int hHandle)
        {
            // Replaces any earlier buffer with a fresh unmanaged block the size of DEV_TEMP_SPAN.
            // The lock pairs with the free in StopIrVideo, so two threads cannot free and replace
            // the pointer at the same time.
            lock (tempSpanIntPtrLock)
            {
                if (tempSpanIntPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(tempSpanIntPtr);
                    tempSpanIntPtr = IntPtr.Zero;
                }
                tempSpanIntPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(DEV_TEMP_SPAN)));
            }

            NetClientSdkDll.VSNET_ClientRegTempCallBack(hHandle, tempCallback, IntPtr.Zero);
            return true;
        }
        public bool SetDelayTime(int hHandle,int delayTime=0)
        {
            NetClientSdkDll.VSNET_ClientSetDelayTime(hHandle, delayTime);
            return true;
        }
        /// <summary>
        /// 启动视频服务器连接
        /// </summary>
        public void ClientMessageOpen()
        {
            // Runs on a background task and returns at once, so optHandle may not yet be valid
            // when this method returns, and command calls made right after it can still see -1.
            Task.Factory.StartNew(() =>
            {
                String sername = "video server";
                String user = "888888";
                String psd = "888888";
                String ip = device.Url;
                UInt16 port = device.Port;
                // An existing channel is closed first, retrying every 10 ms until the close
                // reports non-zero. Then up to three opens are tried, and the last result stays in
                // optHandle even when the third try fails.
                if (optHandle > 1)
                {
                    while (NetClientSdkDll.VSNET_ClientMessageClose(optHandle) == 0)
                    {
                        Thread.Sleep(10);
                    }
                    optHandle = -1;
                }
                for (int i = 0; i < 3; i++)
                {
                    optHandle = NetClientSdkDll.VSNET_ClientMessageOpen(sername, ip, user, psd, port);
                    if (optHandle > 0) break;
                }
            });
        }
        /// <summary>
        /// 视频服务器连接关闭
        /// </summary>
        public void ClientMessageClose()
        {
            // The handle is cleared only when the close succeeds; on failure it is kept, so a
            // later call can try again.
            if (optHandle > 1)
            {
                int ret = NetClientSdkDll.VSNET_ClientMessageClose(optHandle);
                if (ret != 0)
                {
                    optHandle = -1;
                }
            }
        }
        /// <summary>
        /// 图片数据流开启
        /// </summary>
        public void ClientJpegCapStart()
        {
            // Same pattern as ClientMessageOpen for the JPEG stream: any running capture is
            // stopped, then up to three starts are tried on a background task, with frames
            // delivered to the JPEG callback.
            Task.Factory.StartNew(() =>
            {
                String sername = "video server";
                String user = "888888";
                String psd = "888888";
                String ip = device.Url;
                UInt16 port = device.Port;
                if (captureHandle > 1)
                {
                    while (NetClientSdkDll.VSNET_ClientJpegCapStop(captureHandle) == 0)
                    {
                        Thread.Sleep(10);
                    }
                    captureHandle = -1;
                }

                for (int i = 0; i < 3; i++)
                {
                    // The port is narrowed to short, so ports above 32767 pass as negative values
                    // with the same bits: 40000 is sent as -25536.
                    captureHandle = NetClientSdkDll.VSNET_ClientJpegCapStart(
                         sername, ip, user, psd, (short)port, jpegDataCallback, IntPtr.Zero);
                    if (captureHandle > 0) break;
                }
            });
        }
        /// <summary>
        /// 关闭jpeg编码
        /// </summary>
        public void StopClientJpegCap()
        {
            if (captureHandle > 1)
            {
                int ret = NetClientSdkDll.VSNET_ClientJpegCapStop(captureHandle);
                if (ret != 0)
                {
                    captureHandle = -1;
                }
            }
        }
        /// <summary>
        /// 恢复客户机上缺省参数
        /// </summary>
        public bool RestoreClientDefaultPara()
        {
            String sername = "video server";
            String user = "888888";
            String psd = "888888";
            String ip = device.Url;
            UInt16 port = device.Port;
            // Sends the request with the device address and port instead of through optHandle, so
            // it does not depend on ClientMessageOpen.
            int ret = NetClientSdkDll.VSNET_ClientDefaultPara(sername, ip, user, psd, port);
            if (ret != 0)
                return true;
            else
                return false;
        }
        /// <summary>
        /// 重启服务器(系统)
        /// </summary>
        public bool ResetServer()
        {
            // Command-channel operations report success only as a return of exactly 1. The reset
            // command is sent with no payload.
            int ret = NetClientSdkDll.VSNET_ClientMessageOpt(optHandle, (int)OPTION_COMMAND.MESSAGE_CMD_RESET, 0, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            if (ret == 1)
                return true;
            else
                return false;
        }
        public bool GetWholeParam(ref WHOLEPARAM info)
        {
            // The SDK fills an unmanaged buffer sized for WHOLEPARAM. The result is copied into
            // info only on success, info is left untouched otherwise, and the buffer is freed on
            // both paths.
            IntPtr ptrobj = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WHOLEPARAM)));
            int ret = NetClientSdkDll.VSNET_ClientMessageOpt(optHandle, (int)OPTION_COMMAND.MESSAGE_CMD_GETGLOBALPARAM, 0, ptrobj, IntPtr.Zero, IntPtr.Zero);
            if (ret == 1)
            {
                info = (WHOLEPARAM)Marshal.PtrToStructure(ptrobj, typeof(WHOLEPARAM));
                Marshal.FreeHGlobal(ptrobj);
                return true;
            }
            Marshal.FreeHGlobal(ptrobj);
            return false;
        }
        public bool SetWholeParam(WHOLEPARAM info)
        {
            IntPtr ptrobj = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WHOLEPARAM)));
            // The buffer is newly allocated, so there is no old content to release and fDeleteOld
            // is false.
            Marshal.StructureToPtr(info, ptrobj, false);
            int ret = NetClientSdkDll.VSNET_ClientMessageOpt(optHandle, (int)OPTION_COMMAND.MESSAGE_CMD_SETGLOBALPARAM, 0, ptrobj, IntPtr.Zero, IntPtr.Zero);
            Marshal.FreeHGlobal(ptrobj);
            if (ret != 1)
                return false;
            return true;
        }
        /// <summary>
        /// 融合使能
        /// </summary>
        /// <param name="flg"></param>
        /// <returns></returns>
        public bool SetFuseEnable(bool flg)
        {
            // Needs an open IR stream; enabling fusion pairs it with the HD stream's handle.
            if (irHandle < 0)
            {
                return false;
            }

            int ret = 0;
            if (flg)
            {
                ret = NetClientSdkDll.VSNET_ClientFuseStart(irHandle, hdHandle);
            }
            else
            {
                ret = NetClientSdkDll.VSNET_ClientFuseStop(irHandle);
            }
            if (ret == 0)
                return false;
            else
                return true;
        }
        /// <summary>
        /// 设置融合模式
        /// </summary>
        /// <param name="pattern"></param>
        /// <returns></returns>
        public bool SetFusionPattern(int pattern)
        {
            if (irHandle < 0)
            {
                return false;
            }
            EnumViewMode viewMode = EnumViewMode.EN_MODE_FUSION;
            // Patterns 0 and 2 both select fusion view with image display turned off, and 1
            // selects EN_MODE_VIS with it turned on. Any other value, for example 3, keeps fusion
            // view but reaches the else branch below and turns image display on.
            switch (pattern)
            {
                case 0:                     //白黑模式
                case 2:                     //黑白模式
                    viewMode = EnumViewMode.EN_MODE_FUSION;
                    break;
                case 1:                     //可见光模式
                    viewMode = EnumViewMode.EN_MODE_VIS;
                    break;
            }
            int ret = NetClientSdkDll.VSNET_ClientSetFusionViewMode(irHandle, viewMode);
            //设置是视频或者视频与红外融合图像的显示
            if (pattern == 0 || pattern == 2)
            {
                NetClientSdkDll.VSNET_ClientSetImageShow(irHandle, false);
            }
            else
            {
                NetClientSdkDll.VSNET_ClientSetImageShow(irHandle, true);
            }
            // Only the view-mode call decides the result; the outcome of the image-show call is
            // ignored.
            if (ret == 0)
                return false;
            else
            {
                return true;
            }
        }
        /// <summary>
        /// 设置融合强度
        /// </summary>
        /// <param name="strengthvalue"></param>
        /// <returns></returns>
        public bool SetMsxStrength(double strengthvalue)
        {
            if (irHandle < 0)
            {
                return false;
            }
            // Convert.ToByte rounds to the nearest integer with halves going to even, and throws
            // OverflowException outside 0 to 255: 127.5 becomes 128 and 126.5 becomes 126.
            byte strength = Convert.ToByte(strengthvalue);
            int ret = NetClientSdkDll.VSNET_ClientSetFusionStrength(irHandle, strength);
            if (ret == 0)
                return false;
            else
                return true;
        }
        /// <summary>
        /// 设置同轴双通道融合的X坐标偏移信息
        /// </summary>
        /// <param name="offset"></param>
        /// <returns></returns>
        public bool SetXFuseOffset(int offset)
        {
            if (irHandle < 0)
            {
                return false;
            }
            int ret = NetClientSdkDll.VSNET_ClientSetFusionOffsetHorz(irHandle, offset);
            if (ret == 0)
                return false;
            else
            {
                return true;
            }
        }
        /// <summary>
        /// 取得同轴双通道融合的Y坐标偏移信息
        /// </summary>
        /// <returns></returns>
        public bool GetYFuseOffset()
        {
            if (irHandle < 0)
            {
                return false;
            }
            return false;
        }
        /// <summary>
        /// 设置同轴双通道融合的Y坐标偏移信息
        /// </summary>
        /// <param name="offset"></param>
        /// <returns></returns>
        public bool SetYFuseOffset(int offset)
        {
            if (irHandle < 0)
            {
                return false;
            }
            // The vertical offset is sent negated, so 5 reaches the SDK as -5, while
            // SetXFuseOffset sends its value unchanged.
            int ret = NetClientSdkDll.VSNET_ClientSetFusionOffsetVert(irHandle, offset*-1);
            if (ret == 0)
                return false;
            else
                return true;
        }
        /// <summary>
        /// 取得调色板
        /// </summary>
        /// <returns></returns>
        public bool GetColorPalette()
        {
            if (irHandle < 0)
            {
                return false;
            }
            return false;
        }
        /// <summary>
        /// 设置调色板
        /// </summary>
        /// <param name="palettevalue"></param>
        /// <returns></returns>
        public bool SetColorPalette(int palettevalue)
        {
            DEV_PALETTE_MODE mode;
            // 0 maps to white-hot, 1 to fusion, and 2 and every other value to rainbow; unlike the
            // other IR setters, this one does not check irHandle first.
            switch (palettevalue)
            {
                case 0:
                    mode = DEV_PALETTE_MODE.DEV_PALETE_WHITEHOT;
                    break;
                case 1:
                    mode = DEV_PALETTE_MODE.DEV_PALETE_FUSION;
                    break;
                case 2:
                    mode = DEV_PALETTE_MODE.DEV_PALETE_RAINBOW;
                    break;
                default:
                    mode = DEV_PALETTE_MODE.DEV_PALETE_RAINBOW;
                    break;
            }
            int ret = NetClientSdkDll.VSNET_ClientSetPaletteMode(irHandle, mode);
            if (ret == 0)
                return false;
            else
                return true;
        }
        /// <summary>
        /// 设置Agc参数
        /// </summary>
        /// <param name="auto">是否自动调温</param>
        /// <param name="max"></param>
        /// <param name="min"></param>
        /// <returns></returns>
        public bool SetAGCParam(bool auto,double max,double min) //自动调温范围
        {
            if (irHandle < 0)
            {
                return false;
            }
            // bAuto is 1 or 0, and both limits are narrowed from double to float before the struct
            // is passed by reference.
            DEV_TEMP_SPAN para = new DEV_TEMP_SPAN();
            para.bAuto = (auto) ? 1 : 0;
            para.fTempMax = (float)max;        //自动调温范围成员变量
            para.fTempMin = (float)min;        //自动调温范围成员变量
            int ret = NetClientSdkDll.VSNET_ClientSetTempSpan(irHandle, ref para);
            if (ret == 0)
                return false;
            return true;
        }
        /// <summary>
        /// 获取增益模式
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public bool GetGainMode(ref VSNETGAINMODE info)
        {
            // Same buffer pattern as GetWholeParam: info is overwritten only when the command
            // returns 1, and the buffer is freed on both paths.
            IntPtr ptrobj = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(VSNETGAINMODE)));
            int ret = NetClientSdkDll.VSNET_ClientMessageOpt(optHandle, (int)OPTION_COMMAND.MESSAGE_CMD_GET_TAUGAINMODE, 0, ptrobj, IntPtr.Zero, IntPtr.Zero);
            if (ret == 1)
            {
                info = (VSNETGAINMODE)Marshal.PtrToStructure(ptrobj, typeof(VSNETGAINMODE));
                Marshal.FreeHGlobal(ptrobj);
                return true;
            }
            Marshal.FreeHGlobal(ptrobj);
            return false;
        }
        /// <summary>
        /// 设置增益模式
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public bool SetGainMode(VSNETGAINMODE info)
        {
            IntPtr ptrobj = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(VSNETGAINMODE)));
            Marshal.StructureToPtr(info, ptrobj, false);
            int ret = NetClientSdkDll.VSNET_ClientMessageOpt(optHandle, (int)OPTION_COMMAND.MESSAGE_CMD_SET_TAUGAINMODE, 0, ptrobj, IntPtr.Zero, IntPtr.Zero);
            bool bres = false;
            if (ret == 1)
            {
                bres = true;
            }
            Marshal.FreeHGlobal(ptrobj);
            return bres;
        }
        /// <summary>
        /// 执行FFC
        /// </summary>
        /// <returns></returns>
        public bool SetFFC()
        {
            // Unlike the other command methods, this one checks optHandle before sending; the FFC
            // command carries no payload.
            if (optHandle < 0)
            {
                return false;
            }
            int ret = NetClientSdkDll.VSNET_ClientMessageOpt(optHandle, (int)OPTION_COMMAND.MESSAGE_CMD_SET_FFCCTRL, 0, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            if (ret != 1)
                return false;
            return true;
        }
        /// <summary>
        /// 开始融合
        /// </summary>
        /// <returns></returns>
        public bool StartFuse()
        {
            // Both connection flags must have been set by the caller, since this class never sets
            // them; the native result is ignored and true is returned.
            if (!(IrConnected && HdConnected))
            {
                return false;
            }

            NetClientSdkDll.VSNET_ClientFuseStart(irHandle, hdHandle);
            return true;
        }
        /// <summary>
        /// 景深控制
        /// </summary>
        /// <param name="info"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        public bool SetZoomRect(VSNETRECT info, bool flag)
        {
            // Acts on the HD stream, and only a return of exactly 1 counts as success.
            if (NetClientSdkDll.VSNET_ClientSetZoomRect(hdHandle, ref info, flag) == 1)
                return true;
            else
                return false;
        }
        /// <summary>
        /// 录像控制
        /// </summary>
        /// <param name="irFileName"></param>
        /// <param name="frameRate"></param>
        /// <returns></returns>
        public bool StartRecord(string irFileName,float frameRate =9f)
        {
            if (irHandle != -1)
            {
                // The file name is stored before the native call, so a later failing StopRecord
                // can delete the file.
                _currentRecordFileName = irFileName;
                if (NetClientSdkDll.VSNET_ClientRecordBegin(irHandle, irFileName, NetClientSdkDll.RecordType.RECDT_MP4, frameRate) != 0)
                    return true;
                else
                    return false;
            }
            return false;
        }
        public bool PauseRecord()
        {
            return true;
        }
        public bool ResumeRecord()
        {
            return true;
        }
        public bool StopRecord()
        {
            
            // On failure with a stored file name, a localized message is shown and the file is
            // deleted if it exists. The name is cleared on both paths, so a second failing stop
            // shows nothing.
            if (NetClientSdkDll.VSNET_ClientRecordEnd(irHandle) != 0)
            {
                _currentRecordFileName = null;
                return true;
            }
            else
            {
                if (!string.IsNullOrEmpty(_currentRecordFileName))
                {
                    StringWindow.Show(App.GetDynamicString("RecordFailMsgStr"), null);
                    if (File.Exists(_currentRecordFileName))
                    {
                        File.Delete(_currentRecordFileName);
                    }
                }
                _currentRecordFileName = null;
                return false;
            }
        }
        private string _currentRecordFileName;
        /// <summary>
        /// 设备报警
        /// </summary>
        /// <param name="alarm"></param>
        /// <returns></returns>
        public bool SetAlarm(bool alarm)
        {
            IntPtr ptrobj = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(int)));
            // The flag is written as a 4-byte int, 1 or 0, into the buffer sent with the
            // output-control command.
            Marshal.StructureToPtr(alarm ? 1 : 0, ptrobj, false);
            int ret = NetClientSdkDll.VSNET_ClientMessageOpt(optHandle, (int)OPTION_COMMAND.MESSAGE_CMD_OUTPUTCTRL, 0, ptrobj, IntPtr.Zero, IntPtr.Zero);
            Marshal.FreeHGlobal(ptrobj);
            if (ret != 1)
                return false;
            else
                return true;
        }
        public bool SetAlarmLED(bool alarm)
        {
            int ret = 0;
            // The light-on and light-off commands turn the LED on and off. Neither carries a payload.
            if (alarm)
            {
                ret = NetClientSdkDll.VSNET_ClientMessageOpt(optHandle, (int)OPTION_COMMAND.MESSAGE_CMD_TEMPALARM_LIGHT_ON, 0, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            }
            else
            {
                ret = NetClientSdkDll.VSNET_ClientMessageOpt(optHandle, (int)OPTION_COMMAND.MESSAGE_CMD_TEMPALARM_LIGHT_OFF, 0, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            }
            if (ret != 1)
                return false;
            return true;
        }
        /// <summary>
        /// 画面抓拍
        /// </summary>
        /// <returns></returns>
        public bool ClientCapture(string filename)
        {
            if (irHandle < 0)
            {
                return false;
            }

            int ret = NetClientSdkDll.VSNET_ClientCapture(irHandle,FileType.EN_FT_, filename);
            if (ret == 0)
                return false;
            else
                return true;
        }
        public bool CaptureBmpPicture(string filename)
        {
            if (irHandle < 0)
            {
                return false;
            }

            int ret = NetClientSdkDll.VSNET_ClientCapturePicture(irHandle,filename);
            if (ret == 0)
                return false;
            else
                return true;
        }

        public bool SetAutoCross(bool auto)
        {
            if (irHandle < 0)
            {
                return false;
            }
            return true;
        }

        public bool SetFusionEffect(FusionEffect fusionEffect)
        {
            if (irHandle<0)
            {
                return false;
            }
            int ret = NetClientSdkDll.VSNET_ClientSetFusionEffect(irHandle, (int)fusionEffect);
            if (ret == 0)
            {
                return false;
            }
            return true;
        }

        //视频服务器启动
        private DeviceModel device;
        private MessageCallBack hdMessageCallback;
        private MessageCallBack irMessageCallback;
        private JpegDataCallBack jpegDataCallback;
        private ShowCallBack hdShowCallback;
        private ShowCallBack irShowCallback;
        private TempCallBack tempCallback;

        public bool HdConnected
        {
            get;
            set;

        }
        public bool IrConnected
        {
            get;set;
        }
        /// <summary>
        /// -1 marks a stream or channel that is not open, and the stop and close methods reset
        /// handles to it.
        /// </summary>
        private int hdHandle = -1;
        private int irHandle = -1;
        private static int WM_COMMAND = 0x0400 + 2;
        private int captureHandle = -1;
        /// <summary>
        /// Unmanaged buffer allocated by SetTempShow and freed by StopIrVideo or by the next
        /// SetTempShow, each time under tempSpanIntPtrLock.
        /// </summary>
        private IntPtr tempSpanIntPtr = IntPtr.Zero;
        private int optHandle = -1;
        private Object tempSpanIntPtrLock = new Object();
    }
}
