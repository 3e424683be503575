/*
 * Drives one device's live HD and infrared streams and turns their data into bindable temperature
 * values and device commands. The constructor hands native callbacks to a NetClientAccessor,
 * builds a RealTimeThread over the shared region list and registers messenger handlers.
 * StartService launches background connect loops. The message callbacks configure the display on
 * connect, and on disconnect or decode errors they stop the stream and start it again after 3 s.
 * IR frames and temperature grids are queued to the RealTimeThread, and temperature messages feed
 * the min/max display, automatic span and gain switching. Cleanup must run to drop the messenger
 * registrations.
 */
using PCB_Client.Common;
using PCB_Client.Helpers;
using PCB_Client.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PCB_Client.ChildWindow;
using System.IO;
using System.Windows;
using System.Diagnostics;
using System.Windows.Input;

namespace PCB_Client
{
    /// <summary>
    /// Holds per-device stream state; the native callbacks below run on threads owned by the
    /// accessor's library, so state they touch is shared with UI-thread callers.
    /// </summary>
    public class RealTimeViewModel : ViewModelBase
    {
        #region 属性

        /// <summary>
        /// Known gain mode of the device: AutoAdjustGainMode uses 1 and 2, while 0 means unknown
        /// and makes it query the device again; StartIrShow resets it to 0 on every connect.
        /// </summary>
        public int GainMode { get; set; }
        /// <summary>
        /// Set by the first decode error (code 5002) so repeats are ignored; only the restart task
        /// in StopIrShow clears it, after StopIrVideo.
        /// </summary>
        public bool IsDecodeError { get; set; } // 解码异常
        /// <summary>
        /// Decode-error restarts since the last good IR frame; IrShowCallBack resets it to 0
        /// whenever a frame arrives.
        /// </summary>
        private int ReconnectFailCount { get; set; } // 重连次数
        public bool IsNewAdd = true;

        /// <summary>
        /// 连接业务对象
        /// </summary>
        public NetClientAccessor ServerAccessor { get; private set; }

        /// <summary>
        /// Image parameters supplied by the caller; ResetIrParam sends them to the device, and the
        /// automatic span methods write new bounds and ranges into it before broadcasting it.
        /// </summary>
        private InfraredParamModel irParamInfo;

        /// <summary>
        /// Consumer of queued frame and temperature data; it also receives measure points, zoom and
        /// region additions and removals.
        /// </summary>
        private RealTimeThread realTimeThread;

        private string capfilename;

        /// <summary>
        /// 重启前修改红外参数的标志
        /// </summary>
        private bool isReload;
        /// <summary>
        /// 重启触发的切换完成消息的标志
        /// </summary>
        private bool triggerRestartFlag;

        /// <summary>
        /// Time a gain mismatch was first seen; a switch is only sent once
        /// AppConfig.SecondsBeforeFFC seconds have passed since then.
        /// </summary>
        private DateTime canSwitchGainStartTime;
        private DeviceModel _device = null;
        public DeviceModel Device { get { return _device; } }

        /// <summary>
        /// Same collection instance handed to RealTimeThread; SetRegionTemp does not edit it
        /// directly but asks the thread to add or remove regions.
        /// </summary>
        private ObservableCollection<RegionViewModel> _areaList = new ObservableCollection<RegionViewModel>();
        public ObservableCollection<RegionViewModel> AreaList
        {
            get { return _areaList; }
        }
        #region ObservableProperty
        private bool connectState;
        /// <summary>
        /// Goes true in IrShowCallBack on the first valid frame while either stream is connected,
        /// and false through the UI dispatcher in StopHdShow and StopIrShow.
        /// </summary>
        public bool ConnectState
        {
            get { return connectState; }
            set { Set(ref connectState, value); }
        }

        private double maxTemperature = 0;

        /// <summary>
        /// Raw value in Celsius; each set raises the converted display value and rebuilds the text
        /// with one decimal plus the unit suffix, e.g. 36.0 in Celsius mode gives "36.0" followed
        /// by AppConfig.TemperatureUnitDesString.
        /// </summary>
        public double MaxTemperature
        {
            get { return maxTemperature; }
            set
            {
                Set(ref maxTemperature, value);
                RaisePropertyChanged(() => MaxTemperatureDisplay);
                MaxTemperatureDisplayText = MaxTemperatureDisplay.ToString("F1") + AppConfig.TemperatureUnitDesString;
            }
        }

        /// <summary>
        /// Shown until the first Total temperature update sets MaxTemperature.
        /// </summary>
        private string maxTemperatureDisplayText = "--";

        /// <summary>
        /// 最高温度显示值由原始值改为，原始值转换到要显示的值
        /// </summary>
        public double MaxTemperatureDisplay
        {
            // Converts the stored Celsius value to the configured unit on every read.
            get
            {
                return UnitHelper.ConvertValue(maxTemperature, TemperatureUnit.centigrade, AppConfig.TemperatureUnit);
            }
            set
            {
                // Converts back to Celsius and writes the field directly, so it raises no change
                // notification and does not rebuild MaxTemperatureDisplayText.
                maxTemperature = UnitHelper.ConvertValue(value, AppConfig.TemperatureUnit, TemperatureUnit.centigrade);
            }
        }

        /// <summary>
        /// Only refreshed when MaxTemperature is assigned, so it keeps the last text until the next
        /// temperature update.
        /// </summary>
        public string MaxTemperatureDisplayText
        {
            get { return maxTemperatureDisplayText; }
            set
            {
                maxTemperatureDisplayText = value;
                RaisePropertyChanged(() => MaxTemperatureDisplayText);
            }
        }

        private double minTemperature = 0;
        /// <summary>
        /// Same scheme as MaxTemperature: stored in Celsius, with display value and text derived on
        /// each set.
        /// </summary>
        public double MinTemperature
        {
            get { return minTemperature; }
            set
            {
                Set(ref minTemperature, value);
                RaisePropertyChanged(() => MinTemperatureDisplay);
                MinTemperatureDisplayText = MinTemperatureDisplay.ToString("F1") + AppConfig.TemperatureUnitDesString;
            }
        }

        /// <summary>
        /// 最低温度显示值由原始值改为，原始值转换到要显示的值
        /// </summary>
        public double MinTemperatureDisplay
        {
            // Converts the stored Celsius minimum to the configured unit on every read.
            get
            {
                return UnitHelper.ConvertValue(minTemperature, TemperatureUnit.centigrade, AppConfig.TemperatureUnit);
            }
            set
            {
                // Writes the Celsius field without raising notifications or updating the text.
                minTemperature = UnitHelper.ConvertValue(value, AppConfig.TemperatureUnit, TemperatureUnit.centigrade);
            }
        }

        /// <summary>
        /// 最低温度显示值
        /// </summary>
        private string _minTemperatureDisplayText = "--";
        /// <summary>
        /// Like the maximum text, it starts as "--" and only changes when MinTemperature is
        /// assigned.
        /// </summary>
        public string MinTemperatureDisplayText
        {
            get { return _minTemperatureDisplayText; }
            set
            {
                _minTemperatureDisplayText = value;
                RaisePropertyChanged(() => MinTemperatureDisplayText);
            }
        }

        private double mouseTemperature = 0;
        /// <summary>
        /// Set from the Avgtemp of Mouse-type temperature messages; assigning it raises
        /// MouseTemperatureDisplay.
        /// </summary>
        public double MouseTemperature
        {
            get { return mouseTemperature; }
            set
            {
                Set(ref mouseTemperature, value);
                RaisePropertyChanged(() => MouseTemperatureDisplay);
            }
        }

        public string MouseTemperatureDisplay
        {
            get
            {
                // Formatted with N1, so 23.46 in Celsius mode reads "23.5" plus the unit suffix;
                // the string is rebuilt on every read.
                return string.Format("{0:N1}{1}", UnitHelper.ConvertValue(mouseTemperature, TemperatureUnit.centigrade, AppConfig.TemperatureUnit), AppConfig.TemperatureUnitDesString);
            }
        }

        private double centerTemperature = 0;
        /// <summary>
        /// Set from the Avgtemp of Center-type messages; assigning it raises
        /// CenterTemperatureDisplay.
        /// </summary>
        public double CenterTemperature
        {
            get { return centerTemperature; }
            set
            {
                Set(ref centerTemperature, value);
                RaisePropertyChanged(() => CenterTemperatureDisplay);
            }
        }

        public string CenterTemperatureDisplay
        {
            get
            {
                return string.Format("{0:N1}{1}", UnitHelper.ConvertValue(centerTemperature, TemperatureUnit.centigrade, AppConfig.TemperatureUnit), AppConfig.TemperatureUnitDesString);
            }
        }

        private int videoPlayerType = 0;
        /// <summary>
        /// Only read by ResetIrParam in this class.
        /// </summary>
        public int VideoPlayerType
        {
            get { return videoPlayerType; }
            set { Set(ref videoPlayerType, value); }
        }
        #endregion

        /// <summary>
        /// When true, AutoAdjustWideTemp also moves the lower span bound; when false, only the
        /// upper bound follows the scene. The AutoTempSpan message sets it back to true.
        /// </summary>
        public bool IsAdjustWideTemp { get; set; } = true;

        /// <summary>
        /// 泄漏溯源开启时保持收窄的温宽和范围，不自动调整
        /// </summary>
        public bool IsLeakage { get; set; }
        #region 温宽
        /// <summary>
        /// Last IR frame size, kept so TemperatureCallBack can pass it along with the temperature
        /// grid.
        /// </summary>
        private double irImgWidth = 0;

        public double IrImgWidth
        {
            get { return irImgWidth; }
            set { Set(ref irImgWidth, value); }
        }

        private double irImgHeight = 0;

        public double IrImgHeight
        {
            get { return irImgHeight; }
            set { Set(ref irImgHeight, value); }
        }
        #endregion 温宽

        public bool IsContrast { get; set; }

        /// <summary>
        /// Serializes AddWatermark, which runs on thread-pool tasks started by CaptureIrPicture.
        /// </summary>
        private object addWaterMarkLock = new object();

        /// <summary>
        /// True when no gain-switch delay is running; AutoAdjustGainMode sets it false when a
        /// mismatch starts the timer.
        /// </summary>
        private bool bCanSwitchGain = true;

        // 是否需要重置温区警报
        public bool IsNeedResetAlarm { get; set; } = true;

        #endregion

        #region 构造函数

        /// <summary>
        /// Builds the callback delegates, passes them to the accessor that owns the native
        /// connection, and creates the RealTimeThread over _areaList before any stream is started.
        /// </summary>
        public RealTimeViewModel(DeviceModel device, InfraredParamModel irparam)
        {
            _device = device;
            irParamInfo = irparam;

            MessageCallBack hdcall = new MessageCallBack(HdMessageCallback);
            MessageCallBack ircall = new MessageCallBack(IrMessageCallback);
            JpegDataCallBack jpegcall = new JpegDataCallBack(HdJpegDataCallBack);

            ShowCallBack hd_show = new ShowCallBack(HdShowCallBack);
            ShowCallBack ir_show = new ShowCallBack(IrShowCallBack);

            TempCallBack temp_show = new TempCallBack(TemperatureCallBack);

            // The accessor calls back into the Hd/Ir message, JPEG, show and temperature handlers
            // of this instance.
            ServerAccessor = new NetClientAccessor(_device,
                                                            hdcall,
                                                            ircall,
                                                            jpegcall,
                                                            hd_show,
                                                            ir_show,
                                                            temp_show);
            realTimeThread = new RealTimeThread(_areaList);
            isReload = false;

            // Both image and mouse tokens route to OnUpdateTemperatureInfo, which chooses its
            // action by info.Type rather than by token.
            Messenger.Default.Register<IrTemperatureInfo>(this, NotificationMsg.UpdateImageTemperatureInfoToken, OnUpdateTemperatureInfo);
            Messenger.Default.Register<IrTemperatureInfo>(this, NotificationMsg.UpdateMouseTemperatureInfoToken, OnUpdateTemperatureInfo);
            // A restart request only sets a flag; the next successful IR connect in StartIrShow
            // consumes it.
            Messenger.Default.Register<object>(this, NotificationMsg.RestartDevice, OnRestartDeviceEvent);
            // 打开照片后宽温重新自动跟随画面，照片按同一温宽显示
            Messenger.Default.Register<object>(this, NotificationMsg.AutoTempSpan, o => IsAdjustWideTemp = true);
            // Unit changes only raise the min/max display values again.
            Messenger.Default.Register<TempUnitChangeModel>(this, NotificationMsg.TemperatureUnitChanged, OnTemperatureUnitChanged);
        }
        #endregion

        #region public Methode
        /// <summary>
        /// 开启红外实时流服务
        /// </summary>
        /// <returns></returns>
        public bool StartService()
        {
            // The HD stream is started before the IR stream; both helpers return true whenever
            // they run, so true means the connect loops were launched, not that a stream is
            // connected.
            var result = StartHdService();
            if (!result) return result;
            result = StartIrService();
            return result;
        }
        /// <summary>
        /// 停止红外实时流服务
        /// </summary>
        public void StopService()
        {
            // HD is stopped before IR; each helper returns early if its stream is already marked
            // disconnected.
            StopHdService();
            StopIrService();
        }



        /// <summary>
        /// 抓图
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public bool CaptureIrPicture(string filename, bool addmark, Action<string> callback)
        {
            // Returns false only when IR is not connected; otherwise it returns true at once, and
            // the real outcome reaches the callback as the file name on success or "" on failure.
            if (!ServerAccessor.IrConnected)
            {
                return false;
            }

            // capfilename is a shared field that HdJpegDataCallBack writes to; the capture itself
            // takes this call's own file name, so overlapping captures keep their files.
            capfilename = filename;
            // The capture, optional watermark and callback all run on a thread-pool task, so a
            // callback that touches UI objects has to dispatch itself.
            Task.Factory.StartNew(() =>
            {
                if (ServerAccessor.ClientCapture(filename))
                {
                    // The result of AddWatermark is not checked, so the callback receives the file
                    // name whether or not the watermark was written.
                    if (addmark) AddWatermark(filename);
                    if (callback != null) callback(filename);
                }
                else
                {
                    if (callback != null)
                    {
                        callback("");
                    }
                }
            });
            return true;
        }

        /// <summary>
        /// 设置温度点
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void Point2Temperature(double x, double y)
        {
            // Coordinates are passed through unchanged; the thread does the measuring.
            realTimeThread.SetMeasurePoint(x, y);
        }

        /// <summary>
        /// 设置数字放大倍率
        /// </summary>
        /// <param name="zoomRect"></param>
        public void SetZoomOfImage(Tuple<Rect, bool> zoomRect)
        {
            // The rectangle and flag are forwarded unchanged to the processing thread.
            realTimeThread.SetDigitalZoom(zoomRect);
        }


        /// <summary>
        /// 更新温度区域
        /// </summary>
        /// <param name="tmpAreaList"></param>
        public void SetRegionTemp(List<RegionViewModel> tmpAreaList)
        {
            //删除的区域
            List<RegionViewModel> removeList = new List<RegionViewModel>();
            // Walks the current regions backwards and collects every one whose Id is absent from
            // the new list; e.g. current Ids {1,2,3} and new {2,4} collect 1 and 3.
            for (int i = AreaList.Count - 1; i > -1; i--)
            {
                if (tmpAreaList.Any(m => m.Id == AreaList[i].Id)) continue;
                removeList.Add(AreaList[i]);
            }
            if (removeList.Count > 0)
            {
                realTimeThread.RemoveArea(removeList.ToArray());
            }


            //添加区域
            for (int i = 0; i < tmpAreaList.Count; i++)
            {
                // Matching is by Id only, so a region whose Id already exists is left as it is; in
                // the example above only Id 4 is added, at position 1 of the new list.
                int index = AreaList.ToList().FindIndex((RegionViewModel a) => a.Id == tmpAreaList[i].Id);
                if (-1 == index)
                {
                    realTimeThread.AddArea(tmpAreaList[i], i);
                }
            }
        }

        /// <summary>
        /// 轮廓显示可见光图像
        /// </summary>
        /// <param name="isShow"></param>
        /// <returns></returns>
        public bool SetVisibleLightShow(bool isShow)
        {
            return true;
        }

        public void RemoveArea(int index)
        {
        }

        /// <summary>
        /// 设置融合偏移
        /// </summary>
        /// <param name="type"> 1：上移 2：下移 3：左移 4：右移</param>
        public void SetFusionOffset(int type)
        {

            // Each call moves the fusion offset by a single unit on a background task after a 5 ms
            // pause.
            Task.Factory.StartNew(() =>
            {
                {
                    Thread.Sleep(5);
                    SetFusionOffsetOfStep(type, 1);
                }
            });
        }

        /// <summary>
        /// Messages are unregistered by type and token, so each line names the type its
        /// registration in the constructor uses.
        /// </summary>
        public override void Cleanup()
        {
            // These mirror the five constructor registrations one for one, including the inline
            // AutoTempSpan handler.
            Messenger.Default.Unregister<IrTemperatureInfo>(this, NotificationMsg.UpdateImageTemperatureInfoToken);
            Messenger.Default.Unregister<IrTemperatureInfo>(this, NotificationMsg.UpdateMouseTemperatureInfoToken);
            Messenger.Default.Unregister<object>(this, NotificationMsg.AutoTempSpan);
            Messenger.Default.Unregister<object>(this, NotificationMsg.RestartDevice);
            Messenger.Default.Unregister<TempUnitChangeModel>(this, NotificationMsg.TemperatureUnitChanged);
            base.Cleanup();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// 开启普通视频流
        /// </summary>
        /// <returns></returns>
        private bool StartHdService()
        {
            // If HD is already connected nothing is started; HdConnected itself is set by
            // HdMessageCallback, not by this loop.
            if (ServerAccessor.HdConnected == true)
            {
                return true;
            }

            // Retries StartHdVideo every 200 ms with no attempt limit until it returns true.
            Task.Factory.StartNew(() =>
            {
                bool connectResult = false;
                while (connectResult == false)
                {
                    connectResult = ServerAccessor.StartHdVideo();
                    Thread.Sleep(200);   // 200ms重试一次，结果更新，解决连接失败也能看到连接失败的问题
                }
            });
            return true;
        }

        /// <summary>
        /// 停止高清视频流
        /// </summary>
        private void StopHdService()
        {
            if (ServerAccessor.HdConnected == false)
            {
                return;
            }

            // The device is told to stop before the flag is cleared, so callers see HdConnected
            // false only after the stop call has returned.
            ServerAccessor.StopHdVideo();
            ServerAccessor.HdConnected = false;
        }

        /// <summary>
        /// 开启红外视频流
        /// </summary>
        /// <returns></returns>
        private bool StartIrService()
        {
            if (ServerAccessor.IrConnected == true)
            {
                return true;
            }

            // The processing thread is started before any connect attempt, so it is running by the
            // time IrShowCallBack can queue frames.
            realTimeThread.Start();

            // Same unlimited 200 ms retry loop as StartHdService, using StartIrVideo.
            Task.Factory.StartNew(() =>
            {
                bool connectResult = false;
                while (connectResult == false)
                {
                    connectResult = ServerAccessor.StartIrVideo();
                    Thread.Sleep(200);   // 200ms重试一次，结果更新，解决连接失败也能看到连接失败的问题
                }
            });
            return true;
        }

        /// <summary>
        /// 停止红外视频流
        /// </summary>
        private void StopIrService()
        {
            if (ServerAccessor.IrConnected == false)
            {
                return;
            }
            // The processing thread is stopped before the IR video itself.
            if (realTimeThread != null)
            {
                realTimeThread.Stop();
            }

            ServerAccessor.StopIrVideo();
            ServerAccessor.IrConnected = false;
            // Cleared here and set again by StartIrShow on the next connect.
            isReload = false;
        }
        #endregion

        #region 视频回调方法
        /// <summary>
        /// 开启回调
        /// </summary>
        /// <param name="hHandle"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="context"></param>
        private void HdMessageCallback(int hHandle, int wParam, int lParam, IntPtr context)
        {
            // wParam 1 reports a connection change: lParam 0 means connected, any other value
            // leads to StopHdShow, which schedules a reconnect.
            if (wParam == 1)
            {
                if (lParam == 0)
                {
                    LogHelper.loginfo.Debug("HdMessageCallback success1");
                    ServerAccessor.HdConnected = true;
                    StartHdShow(hHandle);
                    LogHelper.loginfo.Debug("HdMessageCallback success2");
                }
                else
                {
                    StopHdShow();
                }
            }
        }

        /// <summary>
        /// 开关回调
        /// </summary>
        /// <param name="hHandle"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="context"></param>
        private void IrMessageCallback(int hHandle, int wParam, int lParam, IntPtr context)
        {
            // The switch handles three IR codes: 1 is the connection state, 5001 is local
            // recording status and 5002 is a decode error; other codes are ignored.
            switch (wParam)
            {
                case 1:
                    // 连接状态改变
                    if (lParam == 0)
                    {
                        // IrConnected is set before StartIrShow so that calls made during setup
                        // already see the stream as connected.
                        ServerAccessor.IrConnected = true;
                        LogHelper.loginfo.Debug("IrMessageCallback success1");
                        StartIrShow(hHandle);
                        LogHelper.loginfo.Debug("IrMessageCallback success2");
                    }
                    else
                    {
                        // A disconnect marks IR offline and schedules a stop-and-restart cycle.
                        StopIrShow();
                    }
                    break;
                case 5001:
                    // 本地视频状态
                    LocalVideoMode m_mode = (LocalVideoMode)lParam;
                    // The listed error statuses are ignored here; only
                    // LOCAL_VIDEO_EVENT_WRITE_FRAME produces a message, and that message is
                    // RecordResult.error.
                    switch (m_mode)
                    {
                        // 本地视频真错误，传出为将本次录制的临时文件删除调的状态信息是空闲状态
                        case LocalVideoMode.LOCAL_VIDEO_ASSISTANT_STATUS_NULL:
                        case LocalVideoMode.LOCAL_VIDEO_ASSISTANT_STATUS_ERR_OVER_500M:
                        case LocalVideoMode.LOCAL_VIDEO_ASSISTANT_STATUS_ERR_OVER_SECONDS:
                        case LocalVideoMode.LOCAL_VIDEO_ASSISTANT_STATUS_ERR_OVER_FRAMENUMBER:
                            break;
                        case LocalVideoMode.LOCAL_VIDEO_EVENT_WRITE_FRAME:
                            // The send is moved off the native callback thread and then invoked on
                            // the UI dispatcher, so the callback does not block waiting for the
                            // UI.
                            Task.Factory.StartNew(() =>
                            {
                                System.Windows.Application.Current.Dispatcher?.Invoke(new Action(() =>
                                {
                                    Messenger.Default.Send<RecordResult>(RecordResult.error, NotificationMsg.RecordResultEvent);
                                }));
                            });
                            break;
                    }
                    break;
                case 5002:
                    // Only the first decode error is handled; IsDecodeError blocks the rest until
                    // StopIrShow's restart task clears it.
                    if (lParam == 1 && IsDecodeError == false)
                    {
                        IsDecodeError = true;
                        ReconnectFailCount++;
                        LogHelper.loginfo.Debug(string.Format("FailCount:{0}", ReconnectFailCount));
                        // A limit of zero or less means unlimited silent restarts. With a limit of
                        // 3, errors one to three restart both streams, and the fourth shows the
                        // message, resets the count and then restarts.
                        if (AppConfig.ReconnectFailCount <= 0 || ReconnectFailCount <= AppConfig.ReconnectFailCount)
                        {
                            LogHelper.loginfo.Debug(string.Format("do ReconnectFailCount:{0}", ReconnectFailCount));
                            StopHdShow();
                            StopIrShow();
                        }
                        else
                        {
					        LogHelper.loginfo.Debug(string.Format("ReconnectFailCount Tip:{0}",ReconnectFailCount));
                            StringWindow.Show(App.GetDynamicString("DeviceInitFailMsgStr"));
                            ReconnectFailCount = 0;
                            // This wait blocks the thread that delivered the callback for 3 s
                            // before both streams are restarted.
                            Thread.Sleep(3000);
                            StopHdShow();
                            StopIrShow();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// 视频数据回调
        /// </summary>
        /// <param name="m_y"></param>
        /// <param name="m_u"></param>
        /// <param name="m_v"></param>
        /// <param name="stridey"></param>
        /// <param name="strideuv"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="context"></param>
        private void HdShowCallBack(IntPtr m_y, IntPtr m_u, IntPtr m_v, int stridey,
                                   int strideuv, int width, int height, IntPtr context)
        {
            return;
        }

        /// <summary>
        /// 视频温度数据回调
        /// </summary>
        /// <param name="m_y"></param>
        /// <param name="m_u"></param>
        /// <param name="m_v"></param>
        /// <param name="stridey"></param>
        /// <param name="strideuv"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="context"></param>
        private void IrShowCallBack(IntPtr m_y, IntPtr m_u, IntPtr m_v, int stridey,
                                   int strideuv, int width, int height, IntPtr context)
        {
            // Any delivered frame counts as a recovery, so the reconnect limit applies to
            // consecutive failures without a frame in between.
            if (ReconnectFailCount > 0)
            {
                ReconnectFailCount = 0;
            }
            // Frames with a missing plane or a non-positive size are dropped before any size or
            // connection state changes.
            if (m_y == IntPtr.Zero || m_u == IntPtr.Zero || m_v == IntPtr.Zero)
            {
                return;
            }

            if (width <= 0 || height <= 0)
            {
                return;
            }

            /*获取图像宽高*/
            if (irImgWidth != width)
            {
                IrImgWidth = width;
            }
            if (irImgHeight != height)
            {
                IrImgHeight = height;
            }

            // ConnectState turns true only when a frame actually arrives, not when the connect
            // callback fires; here it is set on the callback thread.
            if (!ConnectState)
            {
                if (ServerAccessor.HdConnected || ServerAccessor.IrConnected)
                {
                    ConnectState = true;
                }
            }


            // Only the Y, U and V pointers and the size are queued; the strides are not passed on.
            realTimeThread.WriteIrInQueue(m_y, m_u, m_v, width, height);
        }

        /// <summary>
        /// 视频温度数据回调
        /// </summary>
        /// <param name="fTemperature"></param>
        /// <param name="uWidth"></param>
        /// <param name="uHeight"></param>
        /// <param name="context"></param>
        private void TemperatureCallBack(IntPtr fTemperature, uint uWidth, uint uHeight, IntPtr context)
        {
            // Empty grids and null pointers are skipped; the current IR image size goes along so
            // the thread can relate the grid to the picture.
            if (fTemperature != IntPtr.Zero && uWidth > 0 && uHeight > 0)
            {
                realTimeThread.WriteTempInQueue(fTemperature, uWidth, uHeight, IrImgWidth, IrImgHeight);
            }
        }

        /// <summary>
        /// Writes the JPEG data delivered by the device to the path last stored in capfilename.
        /// </summary>
        private void HdJpegDataCallBack(int hHandle, int m_ch, IntPtr pBuffer, int size, IntPtr userdata)
        {
            if ((size > 0) && (pBuffer != IntPtr.Zero))
            {
                // The native buffer is copied into a managed array of exactly size bytes before
                // the file is opened.
                byte[] m_buffer = new byte[size];

                for (int i = 0; i < size; i++)
                {
                    m_buffer[i] = Marshal.ReadByte(pBuffer, i);
                }

                try
                {
                    // Create truncates, so a shorter JPEG written over a longer existing file
                    // leaves no old bytes at the end.
                    using (FileStream fs = new FileStream(capfilename, FileMode.Create))
                    {
                        fs.Write(m_buffer, 0, size);
                    }

                }
                catch (Exception ex)
                {
                    // A write failure is only logged; nothing reports it back to the caller of
                    // CaptureIrPicture.
                    LogHelper.WriteLog("RealTimeViewModel.cs-HdJpegDataCallBack:", ex);
                }
            }
        }

        /// <summary>
        /// 开启普通视频
        /// </summary>
        /// <param name="hHandle"></param>
        private void StartHdShow(int hHandle)
        {
            // Fusion is started before the HD display is bound to the window handle from the
            // callback.
            LogHelper.loginfo.Debug("StartHdShow 1");
            ServerAccessor.StartFuse();
            LogHelper.loginfo.Debug("StartHdShow 2");
            ServerAccessor.SetHdShow(hHandle);
            LogHelper.loginfo.Debug("StartHdShow 3");
        }

        /// <summary>
        /// 关闭普通视频
        /// </summary>
        private void StopHdShow()
        {
            // HD is marked offline at once, while ConnectState is cleared on the UI thread and
            // only if it was set.
            LogHelper.loginfo.Debug("StopHdShow1");
            ServerAccessor.HdConnected = false;
            if (ConnectState)
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() => 
                {
                    ConnectState = false; 
                });
            }
            // The background task stops HD video, waits 3 s and starts it again a single time; the
            // result is not checked, so recovery depends on the next message callback.
            Task.Factory.StartNew(() =>
            {
                LogHelper.loginfo.Debug("StopHdShow -> 11");
                ServerAccessor.StopHdVideo();
                LogHelper.loginfo.Debug("StopHdShow -> 12");
                Thread.Sleep(3000);
                LogHelper.loginfo.Debug("StopHdShow -> 13");
                ServerAccessor.StartHdVideo();
                LogHelper.loginfo.Debug("StopHdShow -> 14");
            });
            LogHelper.loginfo.Debug("StopHdShow2");
        }

        /// <summary>
        /// 开启红外视频
        /// </summary>
        /// <param name="hHandle"></param>
        private void StartIrShow(int hHandle)
        {
            // On connect, the gain mode is forgotten, the command and JPEG channels are opened,
            // delay is set to 0, and fusion, IR display and temperature output are bound to the
            // handle, in that order.
            LogHelper.loginfo.Debug("StartIrShow 1");
            GainMode = 0;
            ServerAccessor.ClientMessageOpen();
            ServerAccessor.ClientJpegCapStart();
            ServerAccessor.SetDelayTime(hHandle, 0);
            ServerAccessor.StartFuse();
            ServerAccessor.SetIrShow(hHandle);
            ServerAccessor.SetTempShow(hHandle);

            WHOLEPARAM wholeParam = new WHOLEPARAM();
            // The command channel opens in the background (ClientMessageOpen), so wait for it.
            if (SpinWait.SpinUntil(() => ServerAccessor.GetWholeParam(ref wholeParam), 5000))
            {
                Device.MAC = SystemHelper.byte6ToMac(wholeParam.m_phyAddr, "-");
            }

            // 在线状态改变
            Messenger.Default.Send<bool>(true, Token.DeviceOnlineStateChangedToken);

            isReload = true;
            // If a restart was requested earlier, the first connect afterwards reports
            // UpgradeResult with this view model and clears the flag, so it fires once per
            // request.
            if (triggerRestartFlag)
            {
                triggerRestartFlag = false;
                Messenger.Default.Send<RealTimeViewModel>(this, NotificationMsg.UpgradeResult);
            }
            LogHelper.loginfo.Debug("StartIrShow 2");
        }

        /// <summary>
        /// 关闭红外视频
        /// </summary>
        private void StopIrShow()
        {
            LogHelper.loginfo.Debug("StopIrShow1");
            ServerAccessor.IrConnected = false;
            // Flags that the temperature-region alarms must be reset after the disconnect.
            IsNeedResetAlarm = true;
			
            // The offline message is only sent while ConnectState is true; the next delivered
            // frame sets it again.
            if (ConnectState)
            {
                GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() => { ConnectState = false; });
                Messenger.Default.Send<bool>(false, Token.DeviceOnlineStateChangedToken);
            }
            Task.Factory.StartNew(() =>
            {
                LogHelper.loginfo.Debug("StopIrShow->11");

                ServerAccessor.StopIrVideo();
                // The decode-error guard is cleared right after the stop, before the 3 s wait, so
                // errors from the restarted stream are handled again.
                IsDecodeError = false;
                LogHelper.loginfo.Debug("StopIrShow->12");
                Thread.Sleep(3000);
                LogHelper.loginfo.Debug("StopIrShow->13");
                ServerAccessor.StartIrVideo();
                LogHelper.loginfo.Debug("StopIrShow->14");
            });
            LogHelper.loginfo.Debug("StopIrShow2");
        }
        #endregion

        #region Device Send Command

        /// <summary>
        /// 重设红外参数
        /// </summary>
        public void ResetIrParam()
        {
            // Does nothing unless at least one stream is connected; otherwise it sends palette,
            // pattern, detail strength, span, fusion offsets and fusion effect from irParamInfo.
            if (!ServerAccessor.IrConnected && !ServerAccessor.HdConnected) return;
            if (VideoPlayerType == 0 && irParamInfo.ImagePattern == 1)
            {
                SetVisibleLightShow(false);
            }
            else
            {
                SetVisibleLightShow(false);
            }

            ServerAccessor.SetColorPalette(irParamInfo.Palette);

            /*设置热像模式*/
            if (irParamInfo.ImagePattern == 1)
            {
                // For pattern 1 the device is first set to pattern 0 and then to 1 on the next
                // line.
                ServerAccessor.SetFusionPattern(0);
            }
            ServerAccessor.SetFusionPattern(irParamInfo.ImagePattern);

            /*设置细节增强*/
            ServerAccessor.SetMsxStrength(irParamInfo.StrengthValue);

            /*设置宽温*/
            ServerAccessor.SetAGCParam(irParamInfo.WideTempAuto,
                                        irParamInfo.WideUpperTemp, irParamInfo.WideLowerTemp);


            // Offsets are truncated toward zero by the int cast: 2.7 becomes 2 and -2.7 becomes
            // -2.
            ServerAccessor.SetXFuseOffset((int)Device.XDistance);
            ServerAccessor.SetYFuseOffset((int)Device.YDistance);

            // The contour effect is only used when the setting is enabled and the pattern is 2;
            // every other case uses the hot effect.
            if (AppConfig.EnableContourFusionEffect)
            {
                if (irParamInfo.ImagePattern == 2)
                    ServerAccessor.SetFusionEffect(FusionEffect.FUSION_EFFECT_CONTOUR);
                else
                    ServerAccessor.SetFusionEffect(FusionEffect.FUSION_EFFECT_HOT);
            }
            else
                ServerAccessor.SetFusionEffect(FusionEffect.FUSION_EFFECT_HOT);
        }

        /// <summary>
        /// 设置融合偏移参数
        /// </summary>
        /// <param name="type"></param>
        /// <param name="step"></param>
        private void SetFusionOffsetOfStep(int type, int step)
        {
            // Types 1 and 3 add step to Y or X, types 2 and 4 subtract it, and the result is
            // clamped to the device limits; e.g. Y 9.5 with maximum 10 and step 1 becomes 10 and
            // then stays there. Any other type changes nothing, but both offsets are still sent.
            switch (type)
            {
                case 1: //上移
                    {
                        double temp = _device.YDistance;
                        temp += step;
                        if (temp > _device.YDistanceMaximum)
                        {
                            temp = _device.YDistanceMaximum;
                        }
                        _device.YDistance = temp;
                    }
                    break;
                case 2: //下移
                    {
                        double temp = _device.YDistance;
                        temp -= step;
                        if (temp < _device.YDistanceMinimum)
                        {
                            temp = _device.YDistanceMinimum;
                        }
                        _device.YDistance = temp;
                    }
                    break;
                case 3: //左移
                    {
                        double temp = _device.XDistance;
                        temp += step;
                        if (temp > _device.XDistanceMaximum)
                        {
                            temp = _device.XDistanceMaximum;
                        }
                        _device.XDistance = temp;
                    }
                    break;
                case 4: //右移
                    {
                        double temp = _device.XDistance;
                        temp -= step;
                        if (temp < _device.XDistanceMinimum)
                        {
                            temp = _device.XDistanceMinimum;
                        }
                        _device.XDistance = temp;
                    }
                    break;
            }
            // Both offsets are sent after every call, whichever axis changed.
            ServerAccessor.SetXFuseOffset((int)_device.XDistance);
            ServerAccessor.SetYFuseOffset((int)_device.YDistance);
        }
        #endregion

        #region 消息广播处理
        /// <summary>
        /// 红外温度监测信息更新事件处理
        /// </summary>
        /// <param name="info"></param>
        private void OnUpdateTemperatureInfo(IrTemperatureInfo info)
        {
            // Total updates drive the min/max values and all automatic adjustments, Mouse and
            // Center only set their averages, and Region is ignored here.
            switch (info.Type)
            {
                case IrTempEnum.Total:
                    // Min and max are assigned first because the range, span and gain steps that
                    // follow read them.
                    MaxTemperature = info.Maxtemp;
                    MinTemperature = info.Mintemp;
                    AutoAdjustWideTempRange();
                    AutoAdjustWideTemp();
                    AutoAdjustGainMode(info.CountGt150);
                    break;
                case IrTempEnum.Mouse:
                    MouseTemperature = info.Avgtemp;
                    break;
                case IrTempEnum.Center:
                    CenterTemperature = info.Avgtemp;
                    break;
                case IrTempEnum.Region:
                    break;
            }
        }

        /// <summary>
        /// 自动调整宽温
        /// </summary>
        private void AutoAdjustWideTemp()
        {
            //调试返现，融合模式调整宽温会死机出现断层现象
            //原因：融合时取红外数据会超过红外视频区域边界，导致内存访问过界，目前解决是屏蔽了该功能
            if (irParamInfo.ImagePattern == 1 || IsLeakage) return;
            // Upper bound = current maximum. In pattern 2 the lower bound is min plus 30% of the
            // spread, e.g. max 100 and min 20 give 44; otherwise it is 95% of max (100 gives 95),
            // or 105% when max is negative (-20 gives -21), which keeps it below the maximum.
            bool isNeedUpdate = false;
            var displayUpTemp = MaxTemperature;
            var displayLowTemp = MinTemperature;

            if (IsAdjustWideTemp)
            {
                if (irParamInfo.ImagePattern == 2)
                    displayLowTemp = MinTemperature + (MaxTemperature - MinTemperature) * 0.3;
                else
                    displayLowTemp = MaxTemperature * (MaxTemperature < 0 ? 1.05 : 0.95);
                if(displayUpTemp < displayLowTemp)
                    displayLowTemp = MaxTemperature * (MaxTemperature < 0 ? 1.05 : 0.95);
            }

            // The upper bound is stored only when it moved at least AdjustWideTempChangeMinValue;
            // with a threshold of 2, a stored 100 ignores 101 but takes 103.
            if (Math.Abs(displayUpTemp - irParamInfo.WideUpperTemp) >= AppConfig.AdjustWideTempChangeMinValue)
            {
                isNeedUpdate = true;
                irParamInfo.WideUpperTemp = displayUpTemp;
            }

            // With IsAdjustWideTemp off, the lower bound keeps its stored value and only the upper
            // bound follows.
            if (IsAdjustWideTemp)
            {
                if (Math.Abs(displayLowTemp - irParamInfo.WideLowerTemp) >= AppConfig.AdjustWideTempChangeMinValue)
                {
                    isNeedUpdate = true;
                    irParamInfo.WideLowerTemp = displayLowTemp;
                }
            }           

            if (isNeedUpdate)
            {
                // The bounds are sent with the auto flag off so the device uses them as a manual
                // span, and the updated model is broadcast for other views.
                ServerAccessor.SetAGCParam(false, irParamInfo.WideUpperTemp, irParamInfo.WideLowerTemp);
                Messenger.Default.Send<InfraredParamModel>(irParamInfo, NotificationMsg.UpdateAutoAdjustTempWideToken);
            }
        }

        /// <summary>
        /// 自动调整温宽范围
        /// </summary>
        private void AutoAdjustWideTempRange()
        {
            // The range is only stored in the model, not sent to the device here: the upper limit
            // comes from configuration for the current maximum, and the lower limit is 0.
            if (IsLeakage) return;
            irParamInfo.MaxTempRange = AppConfig.GetWideTempRangeUpper((float)MaxTemperature);
            irParamInfo.MinTempRange = 0;
        }

        /// <summary>
        /// 自动校准
        /// </summary>
        /// <param name="countGt150"></param>
        private void AutoAdjustGainMode(int countGt150)
        {
            #region 自动校准
            // Auto gain is read from the main view model through the application's Locator
            // resource; when it is off, GainMode goes back to 0 so the device is queried again
            // once it is turned on.
            var vm = System.Windows.Application.Current.Resources["Locator"] as ViewModelLocator;
            if (!vm.Main.AutoGain)
            {
                GainMode = 0;
                return;
            }
            #endregion

            #region 始化增益模式
            // An unknown gain mode is read from the device first; if that read fails the method
            // returns and tries again on the next update.
            if (GainMode != 1 && GainMode != 2)
            {
                var mode = new VSNETGAINMODE();
                if (!ServerAccessor.GetGainMode(ref mode))
                    return;
                GainMode = mode.m_gainmode;
            }
            #endregion

            VSNETGAINMODE param = new VSNETGAINMODE();
            param.m_gainmode = 1; // 高增益

            // The two conditions are complements, so one branch always runs: counts at or above
            // FFCGainMinPointCount target mode 1, lower counts target mode 2, and the gain type is
            // 1 in both.
            if (countGt150 >= AppConfig.FFCGainMinPointCount)
            {
                param.m_gaintype = 1;
                param.m_gainmode = 1; // 高增益
            }
            else if (countGt150 < AppConfig.FFCGainMinPointCount)//兼容 当视觉灰度无数据返回 150显示为低增益
            {
                //低增益
                param.m_gaintype = 1;
                param.m_gainmode = 2;
            }

            // A match also cancels any pending switch timer.
            if (GainMode == param.m_gainmode)
            {
                bCanSwitchGain = true;
                return;
            }
            // A mismatch starts the timer once; if a match comes in between, the timer is reset.
            // With SecondsBeforeFFC 5, updates within 5 s of the first mismatch return here.
            if (bCanSwitchGain)
            {
                canSwitchGainStartTime = DateTime.Now;
                bCanSwitchGain = false;
            }
            if (DateTime.Now.Subtract(canSwitchGainStartTime).TotalSeconds < AppConfig.SecondsBeforeFFC) return;
            var set_mode = new VSNETGAINMODE();
            // The device's own mode is read again; if it already equals the target, only the local
            // value is updated.
            if (!ServerAccessor.GetGainMode(ref set_mode)) return;
            if (set_mode.m_gainmode != param.m_gainmode)
            {
                LogHelper.loginfo.Debug(string.Format("SetGainMode mode:{0}", param.m_gainmode));
                // After a successful set the timer is reset and, when enabled, FFC runs on a
                // background task. After a failure the timer keeps its old start, so the next
                // update retries at once.
                if (ServerAccessor.SetGainMode(param))
                {
                    LogHelper.loginfo.Debug("SetGainMode mode:success");
                    GainMode = param.m_gainmode;
                    bCanSwitchGain = true;
					if (AppConfig.EnableFFC)
						Task.Factory.StartNew(() => { ServerAccessor.SetFFC(); });
                }
            }
            else
            {
                GainMode = param.m_gainmode;
            }
        }

        private void OnTemperatureUnitChanged(TempUnitChangeModel change)
        {
            // The minimum and maximum display values are raised again; the text properties are
            // only rebuilt on the next temperature update.
            if (change == null) return;
            RaisePropertyChanged(() => MaxTemperatureDisplay);
            RaisePropertyChanged(() => MinTemperatureDisplay);
        }

        /// <summary>
        /// 是否重启设备
        /// </summary>
        /// <param name="data"></param>
        private void OnRestartDeviceEvent(object data)
        {
            triggerRestartFlag = true;
        }

        #endregion

        #region 抓图添加水印

        /// <summary>
        /// 为图片添加水印
        /// </summary>
        /// <param name="filename"></param>
        private bool AddWatermark(string filename)
        {
            // Reads the saved file back through the IR SDK, draws the watermark onto its extended
            // image and writes the file again. It returns true only when the read, both data
            // options and the write all succeed.
            lock (addWaterMarkLock)
            {
                FormatConvertedBitmap fcb = null;
                IntPtr srcPtr = IntPtr.Zero;
                IntPtr handle = IntPtr.Zero;
                GCHandle pin = default(GCHandle);
                try
                {
                    //只能从图片读取，注意步骤不能少了
                    if (LCRSdkDll.IR_SDK_Read(filename, ref handle) == 0)
                    {
                        SDK_DATA tempSdk = new SDK_DATA();
                        tempSdk.enType = SDK_DATA_TYPE.SDK_DATAID_EXT_IMG;
                        //获取srcdata扩图数据
                        if (LCRSdkDll.IR_SDK_DataOption(handle, ref tempSdk, 0) == 0 && tempSdk.enType == SDK_DATA_TYPE.SDK_DATAID_EXT_IMG)
                        {
                            SDK_EXT_IMG image = (SDK_EXT_IMG)Marshal.PtrToStructure(tempSdk.pvData, typeof(SDK_EXT_IMG));

                            // Buffer size is stride times height, e.g. stride 1920 and height 480
                            // give 921600 bytes.
                            byte[] srcDataRGB = new byte[image.usStride * image.usHeight];
                            if (image.pucData != IntPtr.Zero)
                            {
                                System.Runtime.InteropServices.Marshal.Copy(image.pucData, srcDataRGB, 0, srcDataRGB.Length);

                                //生成原图像
                                WriteableBitmap writableImage = new WriteableBitmap((int)image.usWidth, (int)image.usHeight, 96, 96, PixelFormats.Bgr24, null);

                                writableImage.Lock();
                                // The source stride is passed as is, so any row padding in the SDK
                                // image is skipped when the pixels are copied.
                                writableImage.WritePixels(new Int32Rect(0, 0, writableImage.PixelWidth, writableImage.PixelHeight), srcDataRGB, (int)image.usStride, 0);
                                writableImage.Unlock();

                                // The watermark image is loaded from the application's resources.
                                var mark = new BitmapImage(new Uri("pack://application:,,,/ShortCam II;component/Image/watermark.png"));

                                //将水印绘制到图像的左下角
                                var result = new RenderTargetBitmap(writableImage.PixelWidth, writableImage.PixelHeight, writableImage.DpiX, writableImage.DpiY, PixelFormats.Default);
                                var visual = new DrawingVisual();
                                var context = visual.RenderOpen();
                                context.DrawImage(writableImage, new Rect(0, 0, writableImage.Width, writableImage.Height));

                                var markX = 10.0;
                                // The mark sits 10 units from the left and bottom edges; at 96 DPI
                                // a 480-pixel image with a 32-unit mark gives a top edge of 438.
                                var markY = writableImage.Height - mark.Height - 10.0;
                                context.DrawImage(mark, new Rect(markX, markY, mark.Width, mark.Height));
                                context.Close();
                                result.Render(visual);

                                // The rendered image is converted to Bgr24 so the new stride is
                                // exactly width × 3, e.g. 640 pixels give 1920, matching the
                                // values written into the structure below.
                                fcb = new FormatConvertedBitmap(result, PixelFormats.Bgr24, writableImage.Palette, 0);
                                var pixels = new byte[fcb.PixelWidth * fcb.PixelHeight * 3];
                                fcb.CopyPixels(pixels, fcb.PixelWidth * 3, 0);

                                // The SDK reads pixels through this pointer, so the pixels array
                                // stays pinned until IR_SDK_DataOption and IR_SDK_Write have
                                // returned.
                                pin = GCHandle.Alloc(pixels, GCHandleType.Pinned);
                                srcPtr = pin.AddrOfPinnedObject();

                                // The new size and stride are cast to ushort to fit the SDK
                                // structure.
                                image.usWidth = (ushort)result.PixelWidth;
                                image.usHeight = (ushort)result.PixelHeight;
                                image.usStride = (ushort)(result.PixelWidth * 3);
                                image.pucData = srcPtr;
                                // The updated structure is copied into unmanaged memory, and that
                                // pointer replaces pvData in the request passed back to the SDK.
                                IntPtr p_temp_head = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SDK_EXT_IMG)));
                                Marshal.StructureToPtr(image, p_temp_head, false);
                                tempSdk.enType = SDK_DATA_TYPE.SDK_DATAID_EXT_IMG;
                                tempSdk.pvData = p_temp_head;

                                IntPtr p_data_head = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SDK_DATA)));
                                Marshal.StructureToPtr(tempSdk, p_data_head, false);

                                //图像重新写入
                                if (LCRSdkDll.IR_SDK_DataOption(handle, ref tempSdk, 1) == 0)
                                {
                                    if (LCRSdkDll.IR_SDK_Write(handle, filename) == 0)
                                    {
                                        // The handle is destroyed here and zeroed on success, so
                                        // the finally block does not destroy it a second time.
                                        if (handle != IntPtr.Zero)
                                        {
                                            if (LCRSdkDll.IR_SDK_Detory(ref handle) == 0)
                                            {
                                                handle = IntPtr.Zero;
                                            }
                                        }
                                        Marshal.FreeHGlobal(p_temp_head);
                                        Marshal.FreeHGlobal(p_data_head);
                                        return true;
                                    }
                                }
                                // If the write-back or the file write fails, both unmanaged blocks
                                // are freed and the method falls through to return false.
                                Marshal.FreeHGlobal(p_temp_head);
                                Marshal.FreeHGlobal(p_data_head);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                   // Any exception gives false; the pixels and the SDK handle are released below.
                   LogHelper.WriteLog("DeviceViewModel.cs-AddWatermark:", ex);
                    return false;
                }
                finally
                {
                    // Unpins the pixel array and destroys any handle still open, whichever path
                    // left the try block.
                    if (pin.IsAllocated)
                    {
                        pin.Free();
                    }
                    if (handle != IntPtr.Zero)
                    {
                        LCRSdkDll.IR_SDK_Detory(ref handle);
                    }
                }
                return false;
            }
        }
        #endregion
    }
}
