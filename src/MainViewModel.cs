/*
 * Acts as the main window's view model. It creates one infrared parameter model and passes that
 * same instance to the real-time and sample-analysis view models, then wires configuration, media
 * browsing, the sound alarm and messenger subscriptions around them. Device, overlay and alarm
 * settings and measurement areas are read from and written back to XML and JSON files under
 * ConfigureFile, and device-specific values are matched by the device MAC. Recording, cloud and
 * local file listing, device binding and user login run partly on background tasks or service
 * callbacks and return to the UI thread through the dispatcher. Most changes reach other view
 * models as MvvmLight Messenger messages keyed by tokens.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Newtonsoft.Json;
using PCB_Client.BusinessService;
using PCB_Client.ChildWindow;
using PCB_Client.Common;
using PCB_Client.Helpers;
using PCB_Client.Models;
using PCB_Client.Properties;
using PCB_Client.UserService;
using PCB_Client.ViewModels;
using PCB_Client.WebService;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.Linq;
namespace PCB_Client
{
    /// <summary>
    /// Holds the state that both the live view and the sample-analysis view need, and brokers
    /// between them, the device accessor, the web service and the configuration files.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// A single parameter model shared by reference with SamplePhotoViewModel and
        /// RealTimeViewModel, so a palette or wide-temperature change written here is seen by both
        /// view models without being copied.
        /// </summary>
        private InfraredParamModel _irparam;
        private RealTimeViewModel _deviceVM;
        private SamplePhotoViewModel _analysisVM;
        private MediaViewModel _mediaVM;
        /// <summary>
        /// These four fields are a snapshot of the wide-temperature state, taken when leakage
        /// tracing is switched on and restored when it is switched off. They are only written while
        /// DeviceVM.IsLeakage is still false, so a second "on" call keeps the first snapshot.
        /// </summary>
        private bool lastIsChangedAutoWide;
        private bool lastWideTempAuto;
        private double lastWideUpperTemp;
        private double lastWideLowerTemp;
        /// <summary>
        /// The last alarm state pushed to the device LED. OnSetAlarm compares against it so that
        /// SetAlarmLED is sent only when the state flips or when the device view model asks for a
        /// reset.
        /// </summary>
        private bool lastSetEnableAlarm;

        /// <summary>
        /// Created in the constructor and released in Closing. SetAlarmParam opens or stops it, and
        /// OnSetAlarm plays it.
        /// </summary>
        public SoundAlarm SoundAlarm { get; }
        public MediaViewModel MediaVM
        {
            get
            {
                return _mediaVM;
            }
        }
        /// <summary>
        /// 实时视图的视图模型；
        /// </summary>
        public RealTimeViewModel DeviceVM
        {
            get
            {
                return _deviceVM;
            }
        }
        /// <summary>
        /// 样本分析/图片编辑的视图模型；
        /// </summary>
        public SamplePhotoViewModel AnalysisVM
        {
            get
            {
                return _analysisVM;
            }
        }
        /// <summary>
        /// 红外参数的模型对象；
        /// </summary>
        public InfraredParamModel IrParamModel
        {
            get
            {
                return _irparam;
            }
        }
        public ConfigurationViewModel ConfigureManage { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public MainViewModel()
        {
            // The order of construction matters here. The parameter model must exist before both
            // child view models that receive it, and _deviceVM must exist before
            // ConfigurationViewModel, which takes it as its argument.
            _irparam = new InfraredParamModel();
            _analysisVM = new SamplePhotoViewModel(_irparam);
            _deviceVM = new RealTimeViewModel(new DeviceModel(), _irparam);

            // Both helpers only start background tasks and return at once, so the constructor does
            // not wait for network or Direct3D adjustment.
            AutoAdjustNetworkConfig();
            AutoAdjustDirect3D();

            ConfigureManage = new ConfigurationViewModel(_deviceVM);
            // The handler is attached before the configured unit is applied, so a notification
            // raised while the unit is being set is not missed.
            ConfigureManage.NotifyTempUnitChanged += OnNotifyTempUnitChanged;
            ConfigureManage.SetTemperatureUnit(AppConfig.TemperatureUnit);
            ConfigureManage.StartPlanThread();

            SoundAlarm = new SoundAlarm();
            _mediaVM = new MediaViewModel();
            // The media view starts at the configured save directory. That is the same path
            // DiskSpaceCheck and SelectFolderBase fall back to.
            _mediaVM.Init(ConfigureManage.GetDirectoryPath());
            _mediaVM.OnNotifyFile += _mediaVM_OnNotifyFile;

            // The messenger delivers these on whatever thread the sender uses. Handlers that
            // change bound collections or properties post their work to the dispatcher.
            Messenger.Default.Register<bool>(this, Token.AlarmStateToken, OnSetAlarm);
            Messenger.Default.Register<bool>(this, Token.DeviceOnlineStateChangedToken, OnDeviceOnlineStateChanged);
            Messenger.Default.Register<RegionViewModel>(this, "AreaSelectedIndex", OnAreaSelected);
            Messenger.Default.Register<RecordResult>(this, NotificationMsg.RecordResultEvent, OnRecordResult);
            // Each tick adds one second to the recording counter, so the displayed time follows
            // the 1000 ms interval.
            recordTimer.Interval = TimeSpan.FromMilliseconds(1000);
            recordTimer.Tick +=new EventHandler(Timer_Tick);
            // The login completion handler is created once here and reused by every LoginByPass
            // call made in LoginCachedUser.
            lgb = new loginByPwdCompletedEventHandler(loginPassBack);
            try
            {
                // Restores saved parameters before any device has connected. A missing element or
                // an unreadable file throws out of OnLoadIrParamFile, and the exception is only
                // logged so that construction still completes.
                OnLoadIrParamFile();
            }
            catch (Exception ex) { LogHelper.logerror.Error(ex.Message); }

            //check language;
            LngIndex = getLngIndex();
        }

        /// <summary>
        /// Stops an active recording through the same path as a manual stop, so a temp file is
        /// renamed to .mp4 when the device is still connected. Then it releases the sound alarm.
        /// </summary>
        public void Closing()
        {
            if (IsRecording)
            {
                IsRecording = false;
                Recording(false, "");
            }
            SoundAlarm.Close();
        }
        /// <summary>
        /// Reads only the first DeviceInformation element. An empty Url falls back to loopback. A
        /// Port text that is not a valid ushort, such as "70000" or "abc", falls back to 3000. If
        /// the file is absent nothing changes, and a missing Url or Port element throws from the
        /// .Value access.
        /// </summary>
        public void LoadProfile()
        {
            string xmlFilePath = AppDomain.CurrentDomain.BaseDirectory + "ConfigureFile\\ConfigureFile.xml";
            if (!File.Exists(xmlFilePath))
            {
                return;
            }
            IEnumerable<XElement> boxes = from ele in XElement.Load(xmlFilePath).Elements("DeviceInformation")
                                          select ele;
            if (boxes.Count() > 0)
            {
                XElement resultEle = boxes.First();
                string urlStr = resultEle.Element("Url").Value;
                if (string.IsNullOrEmpty(urlStr))
                {
                    _deviceVM.Device.Url = "127.0.0.1";
                }
                else
                {
                    _deviceVM.Device.Url = urlStr;
                }

                ushort port = 0;
                if (ushort.TryParse(resultEle.Element("Port").Value, out port))
                {
                    _deviceVM.Device.Port = port;
                }
                else
                {
                    _deviceVM.Device.Port = 3000;
                }
            }
        }
        /// <summary>
        /// Only overwrites values inside an existing DeviceInformation element and never creates
        /// the file or the element. The document is saved even when no such element was found.
        /// </summary>
        public void SaveProfile()
        {
            string xmlFilePath = AppDomain.CurrentDomain.BaseDirectory + "ConfigureFile\\ConfigureFile.xml";
            if (!File.Exists(xmlFilePath))
            {
                return;
            }
            XElement doc = XElement.Load(xmlFilePath);
            IEnumerable<XElement> boxes = from ele in doc.Elements("DeviceInformation")
                                          select ele;
            if (boxes.Count() > 0)
            {
                XElement resultEle = boxes.First();
                resultEle.Element("Url").Value = _deviceVM.Device.Url.ToString();
                resultEle.Element("Port").Value = _deviceVM.Device.Port.ToString();
            }
            doc.Save(xmlFilePath);
        }
        /// <summary>
        /// Writes the image, fusion, overlay and alarm settings into the first Parameters element
        /// together with the device MAC. OnLoadIrParamFile later applies the device-specific part
        /// only when that MAC matches the connected device. Areas go to a separate JSON file, and
        /// the user cache is written last.
        /// </summary>
        public void SaveIrParamFile()
        {
            string filePath = AppDomain.CurrentDomain.BaseDirectory + "ConfigureFile\\IRParamFile.xml";
            if (!File.Exists(filePath))
            {
                return;
            }
            XElement element = XElement.Load(filePath);
            IEnumerable<XElement> boxes = from ele in element.Elements("Parameters")
                                          select ele;

            if (boxes.Count() > 0)
            {
                XElement resultEle = boxes.First();
                resultEle.Element("ViewMode").Value = _irparam.ImagePattern.ToString();
                resultEle.Element("Palette").Value = _irparam.Palette.ToString();
                resultEle.Element("WideTempAuto").Value = _irparam.WideTempAuto.ToString();
                resultEle.Element("WideMinTemp").Value = _irparam.WideLowerTemp.ToString();
                resultEle.Element("WideMaxTemp").Value = _irparam.WideUpperTemp.ToString();
                resultEle.Element("StrengthValue").Value = _irparam.StrengthValue.ToString();
                resultEle.Element("XDistance").Value = _deviceVM.Device.XDistance.ToString();
                resultEle.Element("YDistance").Value = _deviceVM.Device.YDistance.ToString();
                resultEle.Element("Emissivity").Value = _irparam.Emissivity.ToString();
                resultEle.Element("IsAutoCross").Value = IsAutoCross.ToString();
                resultEle.Element("IsMouseTempOn").Value = IsMouseTempLabeled.ToString();
                resultEle.Element("IsAlarmOn").Value = IsAlarmOn.ToString();
                resultEle.Element("AlarmValue").Value = AlarmTemperature.ToString();
                resultEle.Element("DMAC").Value = _deviceVM.Device.MAC.ToString();
            }
            element.Save(filePath);
            // Each area keeps its two corners in XList and YList: index 0 becomes Left/Top and
            // index 1 becomes Right/Bottom. With a null or empty list, null is passed to the JSON
            // helper instead of an empty list.
            if (DeviceVM.AreaList != null && DeviceVM.AreaList.Count > 0)
            {
                List<AreaModel> areaModels = new List<AreaModel>();
                foreach (var area in DeviceVM.AreaList)
                {
                    AreaModel areaModel = new AreaModel();
                    areaModel.Index = area.Index;
                    areaModel.Name = area.Name;
                    areaModel.Left = area.XList[0];
                    areaModel.Right = area.XList[1];
                    areaModel.Top = area.YList[0];
                    areaModel.Bottom = area.YList[1];
                    areaModels.Add(areaModel);
                }
                AreasJsonHelper.SetJfileByObj<List<AreaModel>>(areaModels);
            }
            else
            {
                AreasJsonHelper.SetJfileByObj<List<AreaModel>>(null);
            }

            //参数文件中记录客户端的登录状态；
            UpdateUserCache(UserInfo);
        }

        /// <summary>
        /// 自动更新Xml文件中为空的参数元素；
        /// </summary>
        private void AutoAdjustNetworkConfig()
        {
            // Repeats until NetworkConfigHelper.AutoAdjustNetworkConfig returns true. The flag
            // holds the negated result, so a false return keeps the loop going. It sleeps ten
            // seconds after every attempt, including the one that succeeds.
            Task.Factory.StartNew(() =>
            {
                bool isSuc = true; //是否自动更新成功；
                while (isSuc)
                {
                    isSuc = !NetworkConfigHelper.AutoAdjustNetworkConfig();
                    System.Threading.Thread.Sleep(10000);
                }
            });
        }
        /// <summary>
        /// 自动适配Direct3D
        /// </summary>
        private void AutoAdjustDirect3D()
        {
            // Only runs when the configuration asks for it. When it does, Direct3D is switched off
            // on a background task, and any error is logged rather than raised.
            if (!AppConfig.AutoDisableDirect3D)
                return;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    Direct3DConfigHelper.EnableDirect3D(false);
                }
                catch (Exception ex) { LogHelper.logerror.Error(ex.Message); }
            });
        }

        /// <summary>
        /// Reacts to file or folder notifications from the media view. A file is broadcast as
        /// "FileDoubleClick" and becomes CurrentFile, while a folder, or a FolderViewModel sender,
        /// clears CurrentFile.
        /// </summary>
        private void _mediaVM_OnNotifyFile(object sender, EventArgs e)
        {
            if (sender is FileViewModel)
            {
                FileViewModel vm = sender as FileViewModel;
                if (vm.FileTp == FileViewModel.FileType.folder)
                {
                    CurrentFile = null;
                    return;
                }
                else
                {
                    Messenger.Default.Send<FileViewModel>(vm, "FileDoubleClick");
                    CurrentFile = vm;
                }
            }
            else if (sender is FolderViewModel)
            {
                CurrentFile = null;
            }
        }
        /// <summary>
        /// Removes the same position from both area lists on the UI thread. The position comes from
        /// DeviceVM.AreaList, so both lists must hold the areas in the same order.
        /// </summary>
        private void OnAreaDeleted(RegionViewModel obj)
        {
            if (obj == null)
                return;
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                int index = DeviceVM.AreaList.IndexOf(obj);
                DeviceVM.RemoveArea(index);
                AnalysisVM.AreaList.RemoveAt(index);
            });
        }

        /// <summary>
        /// 多个区域中，区域被选中
        /// </summary>
        /// <param name="obj"></param>
        private void OnAreaSelected(RegionViewModel obj)
        {
            if (obj == null)
                return;
            // Area i is marked selected when it is the sender's position in either list, and every
            // other area is cleared. IndexOf returns -1 for a list that lacks obj, which matches
            // no i. Example: with four areas and obj at position 2 of DeviceVM only, i=2 is
            // selected and 0, 1 and 3 are cleared. Errors from a shorter AnalysisVM list are
            // swallowed so the DeviceVM selection still completes.
            for (int i = 0; i < DeviceVM.AreaList.Count; i++)
            {
                if (i != DeviceVM.AreaList.IndexOf(obj) && i != AnalysisVM.AreaList.IndexOf(obj))
                {
                    DeviceVM.AreaList[i].IsSelected = false;

                    try
                    {
                        AnalysisVM.AreaList[i].IsSelected = false;
                    }
                    catch (Exception) { }
                }
                else
                {
                    DeviceVM.AreaList[i].IsSelected = true;
                    try
                    {
                        AnalysisVM.AreaList[i].IsSelected = true;
                    }
                    catch (Exception) { }
                }
            }
        }

        #region RecordSystem Property.
        /// <summary>
        /// A DispatcherTimer ticks on the UI thread, so Timer_Tick can set bound properties and
        /// call Recording directly.
        /// </summary>
        DispatcherTimer recordTimer = new DispatcherTimer();
        private void Timer_Tick(object sender, EventArgs e)
        {
            if(DeviceVM.ConnectState)
            {
                // The counter is split into minutes and seconds for display. Example: 125 ticks
                // give minute 2 and second 5, shown as "02 : 05".
                seconds++;
                long minute = seconds / 60;
                long second = seconds % 60;
                RecordTimeStr = string.Format(@"{0:D2} : {1:D2}", minute, second);

                var fileInfo = new FileInfo(CurrentRecordFile);
                if(fileInfo.Exists)
                {
                    // Stops the recording as soon as the free space on the recording file's drive,
                    // as reported by DiskHelper and multiplied by 1024, falls below the configured
                    // space threshold. It then reports the stop as a normal end.
                    if(DiskHelper.GetHardDiskFreeSpace(Path.GetPathRoot(fileInfo.FullName)) * 1024 < ConfigureManage.GetSpace())
                    {
                        IsRecording = false;
                        Recording(false, "");
                        Messenger.Default.Send<RecordResult>(RecordResult.end, NotificationMsg.RecordResultEvent);
                    }
                }

                // minute first exceeds 60 at tick 3660, when 3660 / 60 = 61. The recording is
                // stopped there and reported as a timeout.
                if (minute > 60)//录像存时上限；
                {
                    IsRecording = false;
                    Recording(false, "");
                    Messenger.Default.Send<RecordResult>(RecordResult.timeout, NotificationMsg.RecordResultEvent);
                }
            }
            else //ShortCam-3.1.3.4：实时视图设备断连时，录像时间依然运作并正在录制不停止，以及录像文件依然保存在本机中；
            {
                // When the device has disconnected, the device recording and the timer are stopped
                // directly instead of through Recording(false, ...). The temp file is therefore
                // not renamed on this path.
                IsRecording = false;
                _deviceVM.ServerAccessor.StopRecord();
                recordTimer.Stop();
                Messenger.Default.Send<RecordResult>(RecordResult.end, NotificationMsg.RecordResultEvent);
            }

        }
        /// <summary>
        /// Starting always resets the counter and the display to zero, so RecordSeconds counts from
        /// the latest start only. Stopping leaves the last shown time in place.
        /// </summary>
        private void setTimerRun(bool run)
        {
            if (run)
            {
                seconds = 0;
                RecordTimeStr = "00 : 00";
                recordTimer.Start();
            }
            else
            {
                recordTimer.Stop();
            }
        }
        #endregion

        /// <summary>
        /// Overlay and alarm toggles are applied only on the first load that reaches them. Later
        /// loads triggered by a device connect leave the user's current toggles alone.
        /// </summary>
        private bool isLoadForFirstTime = true;
        /// <summary>
        /// The MAC stored in the parameter file. The device-specific values and areas are applied
        /// only when it equals the connected device's MAC.
        /// </summary>
        private string dMAC = "";
        // The MACs whose saved parameters were restored; the constructor restores for the empty MAC.
        private readonly HashSet<string> restoredMACs = new HashSet<string> { "" };

        /// <summary>
        /// Reads the first Parameters element. Each value is applied only when its text parses, so
        /// a malformed value keeps the current setting instead of failing.
        /// </summary>
        private void OnLoadIrParamFile()
        {
            string filePath = AppDomain.CurrentDomain.BaseDirectory + "ConfigureFile\\IRParamFile.xml";
            if (!File.Exists(filePath))
            {
                return;
            }
            IEnumerable<XElement> boxes = from ele in XElement.Load(filePath).Elements("Parameters")
                                          select ele;
            if (boxes.Count() > 0)
            {
                XElement resultEle = boxes.First();
                dMAC = resultEle.Element("DMAC").Value;
                if (dMAC == _deviceVM.Device.MAC)
                {
                    int viewMode;
                    if (int.TryParse(resultEle.Element("ViewMode").Value, out viewMode))
                    {
                        _irparam.ImagePattern = viewMode;
                    }
                    int palette;
                    if (int.TryParse(resultEle.Element("Palette").Value, out palette))
                    {
                        _irparam.Palette = palette;
                    }

                    bool wideTempAuto;
                    if (bool.TryParse(resultEle.Element("WideTempAuto").Value, out wideTempAuto))
                    {
                        _irparam.WideTempAuto = wideTempAuto;
                    }

                    double wideLowerTemp;
                    // Only the two wide-temperature elements tolerate being absent: a missing
                    // WideMinTemp parses "0" and a missing WideMaxTemp parses "70". Every other
                    // element is read through .Value directly, so a missing one throws out of this
                    // method to its caller.
                    if (double.TryParse(resultEle.Element("WideMinTemp")?.Value ?? "0", out wideLowerTemp))
                    {
                        _irparam.WideLowerTemp = wideLowerTemp;
                    }

                    double wideUpperTemp;
                    if (double.TryParse(resultEle.Element("WideMaxTemp")?.Value ?? "70", out wideUpperTemp))
                    {
                        _irparam.WideUpperTemp = wideUpperTemp;
                    }

                    int strengthValue;
                    if (int.TryParse(resultEle.Element("StrengthValue").Value, out strengthValue))
                    {
                        _irparam.StrengthValue = strengthValue;
                    }

                    double xDistance;
                    if (double.TryParse(resultEle.Element("XDistance").Value, out xDistance))
                    {
                        _deviceVM.Device.XDistance = xDistance;
                    }

                    double yDistance;
                    if (double.TryParse(resultEle.Element("YDistance").Value, out yDistance))
                    {
                        _deviceVM.Device.YDistance = yDistance;
                    }

                    float emissivity;
                    if (float.TryParse(resultEle.Element("Emissivity").Value, out emissivity))
                    {
                        _irparam.Emissivity = emissivity;
                    }

                    double gainFactor;
                    if (double.TryParse(resultEle.Element("GainFactor").Value, out gainFactor))
                    {
                        _irparam.GainFactor = gainFactor;
                    }

                }
                if (isLoadForFirstTime)
                {
                    isLoadForFirstTime = false;
                    bool isAutoCrossOn;
                    if (bool.TryParse(resultEle.Element("IsAutoCross").Value, out isAutoCrossOn))
                    {
                        IsAutoCross = isAutoCrossOn;
                    }

                    bool isMouseTempLabeledOn;
                    if (bool.TryParse(resultEle.Element("IsMouseTempOn").Value, out isMouseTempLabeledOn))
                    {
                        IsMouseTempLabeled = isMouseTempLabeledOn;
                    }

                    bool isAlarmOn;
                    if (bool.TryParse(resultEle.Element("IsAlarmOn").Value, out isAlarmOn))
                    {
                        IsAlarmOn = isAlarmOn;
                    }

                    double alarmTemp;
                    if (double.TryParse(resultEle.Element("AlarmValue").Value, out alarmTemp))
                    {
                        // Setting AlarmTemperature also runs SetAlarmParam, so restoring the value
                        // at load time sends the alarm settings and opens or stops the sound alarm
                        // according to IsAlarmOn.
                        AlarmTemperature = alarmTemp;
                    }

                }

                // Saved areas are replayed as an AddFromConfig sync message on "SampleRectToReal"
                // rather than added here. This happens only for the matching device and only when
                // the JSON file holds at least one area.
                if (dMAC == _deviceVM.Device.MAC)
                {
                    var areaModels = Helpers.AreasJsonHelper.GetAreasFromFile();
                    if (areaModels != null && areaModels.Count > 0)
                    {
                        SyncDrawingCanvasMsgModel msg = new SyncDrawingCanvasMsgModel();
                        msg.Areas = areaModels;
                        msg.action = SyncAction.AddFromConfig;
                        Messenger.Default.Send<SyncDrawingCanvasMsgModel>(msg, "SampleRectToReal");
                    }
                }
            }
        }

        public override void Cleanup()
        {
            base.Cleanup();
        }


        #region RECORD SYSTEM

        /// <summary>
        /// Path of the hidden temp file while a recording is running, and null once it has been
        /// stopped, renamed, deleted or failed to start.
        /// </summary>
        public string CurrentRecordFile { get; set; }

        /// <summary>
        /// Only an error result is handled here. The device recording and the timer are stopped,
        /// the user is told, and the partial temp file is deleted. A failed delete is ignored, but
        /// the path is still cleared.
        /// </summary>
        private void OnRecordResult(RecordResult res)
        {
            if (res == RecordResult.error)
            {
                _deviceVM.ServerAccessor.StopRecord();
                setTimerRun(false);
                IsRecording = false;
                StringWindow.Show(App.GetDynamicString("RecordFailMsgStr"), null);
                if (!string.IsNullOrEmpty(CurrentRecordFile))
                {
                    var fileInfo = new FileInfo(CurrentRecordFile);
                    if (fileInfo.Exists)
                    {
                        try
                        {
                            fileInfo.Delete();
                        }
                        catch (Exception) { }
                        finally
                        {
                            CurrentRecordFile = null;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Starts or stops a recording, but only while the device is connected. The optional
        /// callback receives a boxed bool, true only for a stop that succeeded, and a null
        /// exception. A successful start does not call it.
        /// </summary>
        public void Recording(bool isRecord, string dirPath, Action<object, Exception> action = null)
        {
            //实时视图，设备连接时才录像；
            if (DeviceVM.ConnectState)
            {
                if (isRecord)
                {
                    // Recordings are first written into a hidden ".record" subfolder of the target
                    // directory. The folder is created here when absent.
                    var tempDataDir = Path.Combine(dirPath, TEMP_DATA_DIR);
                    if (!Directory.Exists(tempDataDir))
                    {
                        var dirInfo = new DirectoryInfo(tempDataDir);
                        dirInfo.Create();
                        dirInfo.Attributes = FileAttributes.Hidden | FileAttributes.Directory;
                    }
                    // The temp name embeds the current local time in the yyMMdd_HHmmss pattern
                    // with a .tmp extension. A stop later moves the file one level up and changes
                    // the extension to .mp4.
                    CurrentRecordFile = Path.Combine(tempDataDir, string.Format("Rec_{0:yyMMdd_HHmmss}.tmp", DateTime.Now));
                    // The timer only starts when the device accepts the recording. On refusal, the
                    // state and the path are cleared and the callback reports false.
                    if (_deviceVM.ServerAccessor.StartRecord(CurrentRecordFile, AppConfig.RecordVideoFPS))
                    {
                        setTimerRun(true);
                    }
                    else
                    {
                        IsRecording = false;
                        CurrentRecordFile = null;
                        if (action != null)
                        {
                            action.Invoke(false, null);
                        }
                    }
                }
                else
                {
                    // The timer is stopped before StopRecord so the displayed time freezes at the
                    // moment of the request, even though the device call takes time.
                    setTimerRun(false);
					//只有停止视频成功，才修改视频文件的名称和路径；
                    if (_deviceVM.ServerAccessor.StopRecord()) //这个函数需要运行，否则不能退出录制状态；需要运行时间大概是1秒钟；
                    {
                        if (CurrentRecordFile != null && File.Exists(CurrentRecordFile))
                        {
                            // The rename strips the ".record" folder using its name length.
                            // Example: for C:\Videos\.record\Rec_X.tmp, the last backslash is at
                            // 17, 17 - 7 = 10, and Substring(0, 10) is "C:\Videos\". Combining
                            // that with "Rec_X.tmp" and replacing .tmp gives C:\Videos\Rec_X.mp4.
                            int index = CurrentRecordFile.LastIndexOf("\\");
                            if (index >= 0)
                            {
                                string newName = Path.Combine(CurrentRecordFile.Substring(0, index - TEMP_DATA_DIR.Length), CurrentRecordFile.Substring(index + 1));
                                if (newName.Contains(".tmp"))
                                {
                                    var newIndex = newName.LastIndexOf(".tmp");
                                    newName = newName.Substring(0, newIndex) + ".mp4";
                                }
                                File.Move(CurrentRecordFile, newName);
                            }
                        }
                        CurrentRecordFile = null;
                        if (action != null)
                        {
                            action.Invoke(true, null);
                        }
                    }
                    else
                    {
                        CurrentRecordFile = null;
                        if (action != null)
                        {
                            action.Invoke(false, null);
                        }
                    }
                }
            }
            else
            {
                IsRecording = false;
                CurrentRecordFile = null;
            }
        }

        private string recordTimeStr = "00 : 00";

        /// <summary>
        /// 录像的时间；
        /// </summary>
        public string RecordTimeStr
        {
            get
            {
                return recordTimeStr;
            }
            set
            {
                Set<string>("RecordTimeStr", ref recordTimeStr, value);
            }
        }

        /// <summary>
        /// Set by the view when the record button toggles and cleared here on stop, failure,
        /// timeout or disconnect. Set raises a change notification only when the value changes.
        /// </summary>
        public bool IsRecording
        {
            get { return isRecording; }
            set
            {
                Set<bool>("IsRecording", ref isRecording, value);
            }
        }
        private bool isRecording;

        /// <summary>
        /// Exposes the tick counter that setTimerRun resets at each start.
        /// </summary>
        public long RecordSeconds
        {
            get
            {
                return seconds;
            }
        }
        private long seconds;

        /// <summary>
        /// Its Length drives the path arithmetic in Recording's rename. Renaming the folder stays
        /// consistent as long as it remains the last directory of the temp file path.
        /// </summary>
        private readonly string TEMP_DATA_DIR = ".record";
        #endregion

        #region DEVICE COMMUNICATION
        /// <summary>
        /// 是否自动登录在线系统；IsBeginConnectOnAutoConnect
        /// </summary>
        public bool IsUserLogin
        {
            get
            {
                return isUserLogin;
            }
            // The "UpdateText" message is sent on every assignment, even an unchanged one, and
            // before the stored value changes. Receivers therefore get the new value through the
            // message, not through the property.
            set
            {
                Messenger.Default.Send<bool>(value, "UpdateText");
                Set<bool>("IsUserLogin", ref isUserLogin, value);
            }
        }
        private bool isUserLogin;

        /// <summary>
        /// 用户是否成功登录在线系统；
        /// </summary>
        public bool IsOnline
        {
            get
            {
                return isOnline;
            }
            set
            {
                Set<bool>("IsOnline", ref isOnline, value);
            }
        }
        private bool isOnline;

        /// <summary>
        /// 设备点击实时视图按钮的响应事件；
        /// </summary>
        /// <param name="state"></param>
        private void OnDeviceOnlineStateChanged(bool state)
        {
            if (state)
            {
                // Device.MAC is known now: restore this device's parameters and areas once, at its first connect.
                if (restoredMACs.Add(DeviceVM.Device.MAC))
                {
                    try
                    {
                        OnLoadIrParamFile();
                    }
                    catch (Exception ex) { LogHelper.logerror.Error(ex.Message); }
                }
                DeviceVM.ResetIrParam();
                // GetWholeParam fills the whole field, which onDeviceLogoutAndLogin later reads
                // for the MAC and server name. This read must therefore succeed before the logout
                // is sent.
                if (DeviceVM.ServerAccessor.GetWholeParam(ref whole))
                {
                    Singleton<WebClientModel>.Instance().DeviceLogout(new deviceLogoutCompletedEventHandler(onDeviceLogoutAndLogin), DateTime.Now);
                }
            }
            else
            {
                // On disconnect the device view model is marked as newly added.
                DeviceVM.IsNewAdd = true;
            }
            // The analysis view is told about both connect and disconnect.
            AnalysisVM.IsDeviceConnect = state;
        }
        /// <summary>
        /// Device parameter block filled by GetWholeParam on connect and read by the logout
        /// callback for the physical address and server name.
        /// </summary>
        WHOLEPARAM whole;
        private loginByPwdCompletedEventHandler lgb;
        public bool IsDeviceLogout = true;
        #region xml
        /// <summary>
        /// Completion of the logout sent on connect. The device login is started on the UI thread
        /// whatever the logout returned. Both result codes clear DeviceLogoutTime and the cached
        /// logout time. Only an exception here keeps the last DeviceLogoutTime in the cache and
        /// leaves IsDeviceLogout false.
        /// </summary>
        private void onDeviceLogoutAndLogin(object sender, deviceLogoutCompletedEventArgs e)
        {
            try
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    deviceLoginCompletedEventHandler login = new deviceLoginCompletedEventHandler(onDeviceLogin);
                    // 获取服务器名称,读取MAC地址，IP
                    string mac = SystemHelper.byte6ToMac(whole.m_phyAddr);
                    Messenger.Default.Send<string>(mac, "GETMAC");
                    // getGlobalIp waits synchronously, with a five-second timeout, before the
                    // login request is sent from this UI-thread callback.
                    string ip = getGlobalIp();
                    Singleton<WebClientModel>.Instance().DeviceLogin(mac, ip, whole.m_servername, login);
                });

                IsDeviceLogout = true;
                // 解析json串
                ret ret = Singleton<JsonHelper>.Instance().GetRetByJstring(e.Result);
                if (ret.code != "200")
                {
                    IsDeviceLogout = true;
                    //将当前退出时间设为0
                    DeviceLogoutTime = 0;
                    UserInfo.LogoutTime = "";
                    UpdateUserCache(UserInfo);
                }
                else
                {
                    IsDeviceLogout = true;
                    //将当前退出时间设为0
                    DeviceLogoutTime = 0;
                    UserInfo.LogoutTime = "";
                    UpdateUserCache(UserInfo);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("MainViewModel.cs-onDeviceLogout:", ex);
                IsDeviceLogout = false;
                UserInfo.LogoutTime = DeviceLogoutTime.ToString();
                UpdateUserCache(UserInfo);
            }
        }

        /// <summary>
        /// Completion of the password login. On code "200" the returned data becomes the web
        /// client's token and both flags are raised on the UI thread. Any other code, or a parse
        /// failure, clears both flags.
        /// </summary>
        private void loginPassBack(object sender, loginByPwdCompletedEventArgs e)
        {
            ret ret;
            try
            {
                ret = Singleton<JsonHelper>.Instance().GetRetByJstring(e.Result);
                if (ret.code == "200")
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        Singleton<WebClientModel>.Instance().token = ret.data;
                        IsOnline = true;
                        IsUserLogin = true; //登录在线客户端，自动登录模式下，登录成功；
                    });
                }
                else
                {
                    IsOnline = false;
                    IsUserLogin = false; //登录在线客户端，自动登录模式下，登录失败；
                }
            }
            catch (Exception)
            {
                IsOnline = false;
                IsUserLogin = false; //登录在线客户端，自动登录模式下，登录失败；
            }
        }
        /// <summary>
        /// Asks the configured public service for this machine's external address and blocks on the
        /// result. If the request fails, times out after five seconds, or the reply's code is not
        /// 200, the loopback address is returned.
        /// </summary>
        private string getGlobalIp()
        {
            string ip = "127.0.0.1";
            try
            {
                using (HttpClient req = new HttpClient())
                {
                    req.Timeout = new TimeSpan(0, 0, 5);
                    Task<HttpResponseMessage> response = req.GetAsync(Settings.Default.PCB_Client_CommonService_GetIp);
                    if (response != null)
                    {
                        var res = JsonConvert.DeserializeObject<Result>(response.Result.Content.ReadAsStringAsync().Result);
                        if (res.code == 200)
                            ip = res.data.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.Write(ex);
            }
            return ip;
        }
        #endregion
        /// <summary>
        /// Written into the user cache as text when a device logout does not succeed, and reset to
        /// zero after a successful one.
        /// </summary>
        public long DeviceLogoutTime = 0;
        /// <summary>
        /// 解绑设备；
        /// </summary>
        private void onDeviceLogout(object sender, deviceLogoutCompletedEventArgs e)
        {
            try
            {
                IsOnline = false;
                IsDeviceLogout = true;
                Singleton<WebClientModel>.Instance().mac = "";
                ret ret = Singleton<JsonHelper>.Instance().GetRetByJstring(e.Result);
                if (ret.code != "200")
                {
                    IsDeviceLogout = false;
                    UserInfo.LogoutTime = DeviceLogoutTime.ToString();
                    UpdateUserCache(UserInfo);
                }
                else
                {
                    //将当前退出时间设为0
                    DeviceLogoutTime = 0;
                    UserInfo.LogoutTime = "";
                    UpdateUserCache(UserInfo);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("MainViewModel.cs-onDeviceLogout:", ex);
                IsDeviceLogout = false;
                UserInfo.LogoutTime = DeviceLogoutTime.ToString();
                UpdateUserCache(UserInfo);
            }
            Singleton<WebClientModel>.Instance().mac = "";
        }
        /// <summary>
        /// 绑定设备;
        /// </summary>
        private void onDeviceLogin(object sender, deviceLoginCompletedEventArgs e)
        {
            try
            {
                IsOnline = false;
                ret ret = Singleton<JsonHelper>.Instance().GetRetByJstring(e.Result);
                if (ret.code == "200")
                {
                    IsDeviceLogout = false; //设备绑定成功，不需要再继续解绑设备；
                    try
                    {
                        //解析在线状态的数据；
                        ret_data_deviceLogin result = Singleton<JsonHelper>.Instance().GetObjectByJstring<ret_data_deviceLogin>(ret.data);
                        Singleton<WebClientModel>.Instance().onlineId = Convert.ToInt64(result.onlineId);
                        //将在线状态的数据暂时存储在客户端本地中；
                        UserInfo.OnlineId = result.onlineId;
                        IsOnline = true; //设备联网在线状态
                        // Lets a user auto-login that was requested before the device came online
                        // run now that the bind has succeeded.
                        if (LoginOnDeviceConnected)
                        {
                            LoginCachedUser();
                        }
                    }
                    catch (Exception ex) { LogHelper.WriteLog("MainViewModel.cs-onDeviceLogin1:", ex); }
                }
            }
            catch (Exception ex) { LogHelper.WriteLog("MainViewModel.cs-onDeviceLogin2:", ex); }
        }
        /// <summary>
        /// 登录在线客户端钱，必须要有自动登录设备的设定；
        /// </summary>
        public void UserAutoLogin()
        {
            LoginOnDeviceConnected = true;
            UserInfo = GetUserCache();
            if (IsOnline)
            {
                LoginCachedUser();
            }
        }
        /// <summary>
        /// 用缓存的账号密码登录；需要设备已在线(WebClientModel.mac)
        /// </summary>
        private void LoginCachedUser()
        {
            if (!string.IsNullOrEmpty(UserInfo.Phone) && !string.IsNullOrEmpty(UserInfo.Password))
            {
                Singleton<WebClientModel>.Instance().LoginByPass(UserInfo.Phone, UserInfo.Password, lgb);
            }
        }
        /// <summary>
        /// Set only by UserAutoLogin. Once true, every later successful device bind also logs in
        /// the cached user.
        /// </summary>
        bool LoginOnDeviceConnected = false;
        #endregion

        /// <summary>
        /// Shown by default. SaveIrParamFile persists it, and the first parameter load restores it.
        /// </summary>
        private bool isMouseTempLabeled = true;

        /// <summary>
        /// 鼠标移动到视频框上是否显示温度；
        /// </summary>
        public bool IsMouseTempLabeled
        {
            get
            {
                return isMouseTempLabeled;
            }
            set
            {
                Set<bool>("IsMouseTempLabeled", ref isMouseTempLabeled, value);
            }
        }

        private bool mainBulletCheckVisible = true;

        /// <summary>
        /// 实时视图界面中的“抓拍”功能是否可用；
        /// </summary>
        public bool MainBulletCheckVisible
        {
            get
            {
                return mainBulletCheckVisible;
            }
            set
            {
                // Raises the change notification only when the value actually changes.
                if (mainBulletCheckVisible != value)//ShortCam-5.0.4:实时视图窗口，“抓拍”功能，设备断连时，应修改成默认禁用；
                {
                    mainBulletCheckVisible = value;
                    RaisePropertyChanged("MainBulletCheckVisible");
                }
            }
        }

        #region 文件管理相关属性

        /// <summary>
        /// 获取文件管理的文件列表
        /// </summary>
        public FolderViewModel CurrentFolder
        {
            get
            {
                return currentFolder;
            }
            set
            {
                Set<FolderViewModel>("CurrentFolder", ref currentFolder, value);
            }
        }
        private FolderViewModel currentFolder = null;

        /// <summary>
        /// The loaders clear and refill this same collection instance. Bindings stay attached, and
        /// the setter is only needed when a different collection is assigned.
        /// </summary>
        public ObservableCollection<FileViewModel> CurrentFolderFiles
        {
            get
            {
                return currentFolderFiles;
            }
            set
            {
                if (currentFolderFiles != value)
                {
                    currentFolderFiles = value;
                    RaisePropertyChanged("CurrentFolderFiles");
                }
            }
        }
        ObservableCollection<FileViewModel> currentFolderFiles = new ObservableCollection<FileViewModel>();

        public FileViewModel CurrentFile
        {
            get
            {
                return currentFile;
            }
            set
            {
                Set<FileViewModel>("CurrentFile", ref currentFile, value);
            }
        }
        private FileViewModel currentFile = null;

        public int LabelIndex
        {
            get
            {
                return labelIndex;
            }
            set
            {
                Set<int>("LabelIndex",ref labelIndex, value);
            }
        }
        private int labelIndex = 0;

        private RelayCommand<int> selectLabel;
        public RelayCommand<int> SelectLabel
        {
            get
            {
                // Stores the chosen tab index. Any error from the property change is swallowed.
                return selectLabel ?? (selectLabel = new RelayCommand<int>(index =>
                {
                    try
                    {
                        LabelIndex = index;
                    }
                    catch (Exception) { }
                }));
            }
        }

        public int DoubleItemsCheckIndex
        {
            get
            {
                return doubleItemsCheckIndex;
            }
            set
            {
                Set<int>("DoubleItemsCheckIndex", ref doubleItemsCheckIndex, value);
            }
        }
        private int doubleItemsCheckIndex = 0;
        #endregion

        #region 自动登录相关属性及方法
        /// <summary>
        /// The in-memory login cache. UserAutoLogin replaces it from the file, the device callbacks
        /// update its online id and logout time, and UpdateUserCache writes it back.
        /// </summary>
        public UserCache UserInfo = new UserCache();

        /// <summary>
        /// 从本地读取登录缓存
        /// </summary>
        public UserCache GetUserCache()
        {
            UserCache user = new UserCache();
            try
            {
                var boxes = from ele in XDocument.Load(AppDomain.CurrentDomain.BaseDirectory + "ConfigureFile\\ConfigureFile" + ".xml").Descendants("UserSetting")
                            select new
                            {
                                phone = DesHelper.Decrypt3Des(ele.Element("Phone").Value),
                                pass = DesHelper.Decrypt3Des(ele.Element("Password").Value),
                                logout = ele.Element("LogoutTime").Value,
                                onlineid = ele.Element("OnlineId").Value
                            };
                if ((boxes.FirstOrDefault() != null))
                {
                    user.Phone = boxes.FirstOrDefault().phone;
                    user.Password = boxes.FirstOrDefault().pass;
                    user.LogoutTime = boxes.FirstOrDefault().logout;
                    user.OnlineId = boxes.FirstOrDefault().onlineid;
                }
            }
            catch (Exception) { }
            return user;
        }
        /// <summary>
        /// 更新登录状态缓存
        /// </summary>
        public void UpdateUserCache(UserCache cache)
        {
            try
            {
                string filePath = AppDomain.CurrentDomain.BaseDirectory + "ConfigureFile\\ConfigureFile" + ".xml";
                XElement element = XElement.Load(filePath);
                IEnumerable<XElement> boxes = from ele in element.Elements("UserSetting")
                                              select ele;
                if (boxes.Count() > 0)
                {
                    XElement resultEle = boxes.First();
                    resultEle.Element("Phone").Value = DesHelper.Encrypt3DES(cache.Phone);
                    resultEle.Element("Password").Value = DesHelper.Encrypt3DES(cache.Password);
                    resultEle.Element("LogoutTime").Value = cache.LogoutTime == null ? "" : cache.LogoutTime;
                    resultEle.Element("OnlineId").Value = cache.OnlineId == null ? "" : cache.OnlineId;
                }
                element.Save(filePath);
            }
            catch (Exception) { }
        }
        #endregion

        #region 是否启用自动追踪
        private RelayCommand<bool> autoCrossSwitch;
        /// <summary>
        /// 自动追踪开关
        /// </summary>
        public RelayCommand<bool> AutoCrossSwitch
        {
            get
            {
                // Only tells the device to switch auto tracking. IsAutoCross is a separate bound
                // property that also drives the analysis view.
                return autoCrossSwitch ?? (autoCrossSwitch = new RelayCommand<bool>(chk =>
                {
                    DeviceVM.ServerAccessor.SetAutoCross(chk);
                }));
            }
        }

        public bool IsAutoCross
        {
            get
            {
                return isAutoCross;
            }
            // The analysis view's cold/hot point flag is updated on every assignment, even when
            // the value is unchanged, so restoring a saved value at load always reaches
            // AnalysisVM.
            set
            {
                if (isAutoCross != value)
                {
                    isAutoCross = value;
                    this.RaisePropertyChanged("IsAutoCross");
                }
                if (isAutoCross)
                {
                    AnalysisVM.ImageColdHotPointEnable = true;
                }
                else
                {
                    AnalysisVM.ImageColdHotPointEnable = false;
                }
            }
        }
        private bool isAutoCross = true;
        public bool IsLeakage
        {
            get
            {
                return isLeakage;
            }
            set
            {
                Set<bool>("IsLeakage", ref isLeakage, value);
            }
        }
        private bool isLeakage = false;
        /// <summary>
        /// 开启或关闭泄漏溯源
        /// </summary>
        /// <param name="bo"></param>
        public void LeakageSwitchFunc(bool isOn)//为了实时视图和样本分析同步
        {
            if (!DeviceVM.ConnectState)
            {
                return;
            }
            if (isOn) //ON
            {
                // 已开启时(如退出对比时再次调用)保留开启前的温宽
                if (!_deviceVM.IsLeakage)
                {
                    lastIsChangedAutoWide = _deviceVM.IsAdjustWideTemp;
                    lastWideTempAuto = _irparam.WideTempAuto;
                    lastWideUpperTemp = _irparam.WideUpperTemp;
                    lastWideLowerTemp = _irparam.WideLowerTemp;
                }

                _deviceVM.IsLeakage = true;
                _deviceVM.IsAdjustWideTemp = true;
                _irparam.WideTempAuto = false;
                // Example: a maximum of 45.2 and a minimum of 20.7 give a band of 42.2 to 48.2
                // with manual wide temperature. The range is (int)20.7 - 5 = 15 up to Math.Max(70,
                // 45 + 5) = 70.
                _irparam.WideLowerTemp = _deviceVM.MaxTemperature - 3;
                _irparam.WideUpperTemp = _deviceVM.MaxTemperature + 3;
                _irparam.MinTempRange = (int)_deviceVM.MinTemperature - 5;
                _irparam.MaxTempRange = (int)Math.Max(70, ((int)_deviceVM.MaxTemperature + 5));
                _deviceVM.ServerAccessor.SetAGCParam(_irparam.WideTempAuto, _irparam.WideUpperTemp, _irparam.WideLowerTemp);
                _analysisVM.SetWideTemp(_irparam.WideTempAuto, _irparam.WideUpperTemp, _irparam.WideLowerTemp);
            }
            else if (_deviceVM.IsLeakage) //OFF: 恢复开启前的温宽
            {
                _deviceVM.IsLeakage = false;
                _deviceVM.IsAdjustWideTemp = lastIsChangedAutoWide;
                _irparam.WideTempAuto = lastWideTempAuto;
                _irparam.WideUpperTemp = lastWideUpperTemp;
                _irparam.WideLowerTemp = lastWideLowerTemp;
                _deviceVM.ServerAccessor.SetAGCParam(_irparam.WideTempAuto, _irparam.WideUpperTemp, _irparam.WideLowerTemp);
                _analysisVM.SetWideTemp(_irparam.WideTempAuto, _irparam.WideUpperTemp, _irparam.WideLowerTemp);
            }
        }

        #endregion

        #region 报警相关功能

        /// <summary>
        /// 是否温度过高
        /// </summary>
        public bool IsAlarming
        {
            get
            {
                return isAlarming;
            }
            set
            {
                Set<bool>("IsAlarming", ref isAlarming, value);
            }
        }
        private bool isAlarming = false;

        /// <summary>
        /// 是否启动报警
        /// </summary>
        public bool IsAlarmOn
        {
            get
            {
                return isAlarmOn;
            }
            set
            {
                Set<bool>("IsAlarmOn", ref isAlarmOn, value);
            }
        }
        private bool isAlarmOn = false;

        /// <summary>
        /// 报警温度
        /// </summary>
        public double AlarmTemperature
        {
            get
            {
                return alarmTemperature;
            }
            set
            {
                Set<double>("AlarmTemperature", ref alarmTemperature, value);
                SetAlarmParam();//嵌套方法
                RaisePropertyChanged(() => AlarmTemperatureDisplay);
            }
        }
        public string AlarmTemperatureDisplay
        {
            get
            {
                // Converts the stored Celsius value to the configured unit with one decimal place.
                // Example: 200 shown in Fahrenheit gives "392.0".
                return UnitHelper.ConvertValue(alarmTemperature, TemperatureUnit.centigrade, AppConfig.TemperatureUnit).ToString("F1");
            }
            set
            {
                _alarmTemperatureDisplay = value;
            }
        }
        private double alarmTemperature = 200;
        private string _alarmTemperatureDisplay;

        private RelayCommand setAlarmSwitch;
        public RelayCommand SetAlarmSwitch
        {
            get
            {
                return setAlarmSwitch ?? (setAlarmSwitch = new RelayCommand(
                    () =>
                    {
                        SetAlarmParam();
                    }
                ));
            }
        }
        /// <summary>
        /// Broadcasts the enable flag and threshold on AlarmInfoChangedToken. The sound alarm is
        /// opened when the alarm is enabled. Disabling clears IsAlarming and stops any sound.
        /// </summary>
        public void SetAlarmParam()
        {
            AlarmInfoBO alarmInfoBO = new AlarmInfoBO()
            {
                EnableAlarm = IsAlarmOn,
                AlarmTemperature = (float)AlarmTemperature
            };
            Messenger.Default.Send<AlarmInfoBO>(alarmInfoBO, Token.AlarmInfoChangedToken);
            if (IsAlarmOn)
            {
                SoundAlarm.Open();
            }
            else
            {
                IsAlarming = false;
                SoundAlarm.Stop();
            }
        }
        /// <summary>
        /// Handles device alarm state. A true state always plays the sound. IsAlarming follows the
        /// state only when no area reports its own alarm; otherwise it is forced false. The
        /// property is set through the dispatcher, which is skipped when no dispatcher exists.
        /// </summary>
        private void OnSetAlarm(bool isAlarm)
        {
            if (isAlarm)
            {
                SoundAlarm.Play();
            }
            if (!DeviceVM.AreaList.Any(p => p.IsAlarm))
            {
                Application.Current.Dispatcher?.BeginInvoke(new Action(() =>
                {
                    IsAlarming = isAlarm;
                }), null);
            }
            else
            {
                Application.Current.Dispatcher?.BeginInvoke(new Action(() =>
                {
                    IsAlarming = false;
                }), null);
            }

            // The LED command is sent only on a change from the last sent state, or when the
            // device view model asks for a reset. The reset request is consumed here.
            if (lastSetEnableAlarm != isAlarm || _deviceVM.IsNeedResetAlarm)
            {
                _deviceVM.IsNeedResetAlarm = false;
                lastSetEnableAlarm = isAlarm;
                _deviceVM.ServerAccessor.SetAlarmLED(isAlarm);
                LogHelper.loginfo.Debug($"SetAlarmLED alarm enable:{isAlarm}");
            }
        }

        /// <summary>
        /// Lets other views refresh the displayed alarm value after a unit change made outside this
        /// class.
        /// </summary>
        public void UpdateAlarmTemperatureDisplay()//公共方法
        {
            RaisePropertyChanged(() => AlarmTemperatureDisplay);
        }
        /// <summary>
        /// Ignores a notification whose old and new units are equal. Otherwise it saves the new
        /// unit in the app.config appSettings on a background task, refreshes the displayed values
        /// at once, and rebroadcasts the change to other view models.
        /// </summary>
        private void OnNotifyTempUnitChanged(TempUnitChangeModel changedUnit)
        {
            if (changedUnit.NewTempUnit == changedUnit.OldTempUnit)
            {
                return;
            }
            Task.Factory.StartNew(() =>
            {
                Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                configuration.AppSettings.Settings["TemperatureUnit"].Value = ((int)changedUnit.NewTempUnit).ToString();
                configuration.Save(ConfigurationSaveMode.Modified, true);
                ConfigurationManager.RefreshSection("appSettings");
            });

            RaisePropertyChanged(() => AlarmTemperatureDisplay);
            // Assigning these properties their current values runs their setters again, so values
            // they display in the chosen unit are recomputed. MinTempRange is set to 0.
            IrParamModel.MaxTempRangeDisplay = IrParamModel.MaxTempRangeDisplay;
            IrParamModel.MinTempRange = 0;
            IrParamModel.WideUpperTemp = IrParamModel.WideUpperTemp;
            IrParamModel.WideLowerTemp = IrParamModel.WideLowerTemp;
            Messenger.Default.Send<TempUnitChangeModel>(changedUnit, NotificationMsg.TemperatureUnitChanged);
        }
        ////比较语言的温度单位改变，延展类型；
        private void ResetTemperatureUnit(TempUnitChangeModel UnitModel)
        {
            if (UnitModel == null)
            {
                return;
            }
            ConfigureManage.SetTemperatureUnit(UnitModel.NewTempUnit);
            OnNotifyTempUnitChanged(UnitModel);
        }
        #endregion

        #region 支持多国语言
        /// <summary>
        /// Maps the configured culture to the language selector position. Any other culture falls
        /// back to 1, the same as "en-US".
        /// </summary>
        private int getLngIndex()
        {
            switch (AppConfig.Language)
            {
                case "zh-CN":
                    return 0;
                case "en-US":
                    return 1;
                case "es-GT":
                    return 2;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// 配置界面-LanguageIndex
        /// </summary>
        public int LngIndex
        {
            get
            {
                return lngIndex;
            }
            set
            {
                Set<int>("LngIndex",ref lngIndex, value);
            }
        }
        private int lngIndex = 1;

        private RelayCommand<string> setLanguage;
        public RelayCommand<string> SetLanguage
        {
            get
            {
                // Switches the UI culture, persists it in appSettings, and tells bound text and
                // the media view to update. It then resets the temperature unit to match the
                // language. An empty or blank tag is treated as "en-US".
                return setLanguage ?? (setLanguage = new RelayCommand<string>(
                    tag =>
                    {
                        if (string.IsNullOrWhiteSpace(tag))
                        {
                            tag = "en-US";
                        }
                        App.Culture = tag;
                        App.UpdateCulture(tag);
                        Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                        configuration.AppSettings.Settings["Language"].Value = tag;
                        configuration.Save(ConfigurationSaveMode.Modified, true);
                        ConfigurationManager.RefreshSection("appSettings");
                        Messenger.Default.Send<bool>(IsUserLogin, "UpdateText");
                        Messenger.Default.Send<string>(tag, NotificationMsg.LanguageChanged);
                        MediaVM.ResetLanguage(tag);
                        TemperatureUnit temperatureUnit = TemperatureUnit.centigrade;
                        // "en-US" and "es-GT" choose Fahrenheit and "zh-CN" chooses Celsius. Any
                        // other tag keeps the initial Celsius.
                        switch (tag)
                        {
                            case "en-US":
                            case "es-GT":
                                temperatureUnit = TemperatureUnit.fahrenheit;
                                break;
                            case "zh-CN":
                                temperatureUnit = TemperatureUnit.centigrade;
                                break;
                        }
                        ResetTemperatureUnit(new TempUnitChangeModel() { OldTempUnit = ConfigureManage.CurrentTemperatureUnit, NewTempUnit = temperatureUnit });
                    }));
            }
        }

        private bool isDrawOn = false;

        /// <summary>
        /// 样本分析界面标注功能测量开关
        /// </summary>
        public bool IsDrawOn
        {
            get
            {
                return isDrawOn;
            }
            set
            {
                // Drawing and zooming are mutually exclusive: setting either flag first forces the
                // other false.
                Set<bool>("IsZoomOn", ref isZoomOn, false);
                Set<bool>("IsDrawOn", ref isDrawOn, value);
            }
        }
        private bool isZoomOn = false;

        /// <summary>
        /// 样本分析界面数字复位开关
        /// </summary>
        public bool IsZoomOn
        {
            get
            {
                return isZoomOn;
            }
            set
            {
                // Setting zoom clears the drawing flag first, the mirror of IsDrawOn.
                Set<bool>("IsDrawOn", ref isDrawOn, false);
                Set<bool>("IsZoomOn", ref isZoomOn, value);
            }
        }

        private RelayCommand<bool> drawSwitch;
        /// <summary>
        /// 开启或关闭标注功能的区域编辑与框选功能
        /// </summary>
        public RelayCommand<bool> DrawSwitch//考虑状态没有必要用命令实现
        {
            get
            {
                return drawSwitch ?? (drawSwitch = new RelayCommand<bool>(bo =>
                {
                    // Always asks to close digital zoom, whatever value the toggle passes.
                    Messenger.Default.Send<bool>(false, NotificationMsg.OpenOrCloseDigitalZoomEvent);
                }));
            }
        }

        private RelayCommand<bool> zoomSwitch;
        /// <summary>
        /// 开启或关闭数字缩放
        /// </summary>
        public RelayCommand<bool> ZoomSwitch//考虑状态没有必要用命令实现
        {
            get
            {
                return zoomSwitch ?? (zoomSwitch = new RelayCommand<bool>(bo =>
                {
                    // The same flag is sent to both the zoom/area message and the digital zoom
                    // message, so area editing and zoom stay coordinated.
                    Messenger.Default.Send<bool>(bo, NotificationMsg.OpenZoomCloseAreaEvent);
                    Messenger.Default.Send<bool>(bo, NotificationMsg.OpenOrCloseDigitalZoomEvent);
                }));
            }
        }
        #endregion

        #region 视频文件/图片文件管理
        /// <summary>
        /// False while a folder or cloud page is loading and true once every item has been posted.
        /// It is bound as the enabled state of the controls.
        /// </summary>
        private bool isLoadingNotEnable = true;
        public bool IsLoadingNotEnable
        {
            get
            {
                return isLoadingNotEnable;
            }
            set
            {
                if (isLoadingNotEnable != value)
                {
                    isLoadingNotEnable = value;
                    RaisePropertyChanged("IsLoadingNotEnable");
                }
            }
        }
        /// <summary>
        /// The last local folder the user opened. SelectFolderBase returns to it in place of the
        /// configured directory.
        /// </summary>
        private string tempFolderPath;
        /// <summary>
        /// "0" selects cloud images and "1" selects cloud videos. SelectTypeFolder updates it, and
        /// SelectFolderBase reuses it.
        /// </summary>
        private string tempFolderType = "0";
        /// <summary>
        /// 文件管理中默认文件夹选择
        /// </summary>
        private RelayCommand<int> selectFolderBase;
        public RelayCommand<int> SelectFolderBase
        {
            get
            {
                // Index 0 opens the cloud folder of the remembered type. Index 1 opens the
                // remembered local folder, or the configured directory. Both load page 1 with the
                // current search text, and other indexes do nothing.
                return selectFolderBase ?? (selectFolderBase = new RelayCommand<int>(index =>
                {
                    if (index == 0)//from oss
                    {
                        CurrentFolder = new FolderViewModel();
                        if (tempFolderType == "0")
                        {
                            CurrentFolder.FolderType = FolderViewModel.FolderTypes.cloudjpg;
                        }
                        else if (tempFolderType == "1")
                        {
                            CurrentFolder.FolderType = FolderViewModel.FolderTypes.cloudmp4;
                        }
                        loadFilesFromOss(CurrentFolder, 1, nameLike_Clound);
                    }
                    else if (index == 1)//from local
                    {
                        string directoryPath = "";
                        if (!string.IsNullOrWhiteSpace(tempFolderPath))
                        {
                            directoryPath = tempFolderPath;
                        }
                        else
                        {
                            directoryPath = ConfigureManage.GetDirectoryPath();
                        }

                        if (!string.IsNullOrWhiteSpace(directoryPath))
                        {
                            CurrentFolder = new FolderViewModel();
                            CurrentFolder.FolderPath = tempFolderPath = directoryPath;
                            loadFolderFiles(CurrentFolder, 1, nameLike_Local);
                        }
                    }

                }));
            }
        }
        private RelayCommand selectFolder;
        public RelayCommand SelectFolder
        {
            get
            {
                return selectFolder ?? (selectFolder = new RelayCommand(
                   () =>
                   {
                       // The chosen folder becomes the remembered local folder. It loads the page
                       // number currently selected, not page 1.
                       FolderBrowserDialog folderDialog = new FolderBrowserDialog();
                       folderDialog.DirectoryPath = ConfigureManage.GetDirectoryPath();
                       var result = folderDialog.ShowDialog(new WindowInteropHelper(App.Current.MainWindow).Handle);
                       if (result == System.Windows.Forms.DialogResult.Cancel)
                       {
                           return;
                       }
                       string str = folderDialog.DirectoryPath.Trim();
                       CurrentFolder = new FolderViewModel();
                       CurrentFolder.FolderPath = tempFolderPath = str;
                       loadFolderFiles(CurrentFolder, currentFolderPage, nameLike_Local);
                   }
               ));
            }
        }
        /// <summary>
        /// Reloads page 1 of the media view only when it is showing the system default folder, so a
        /// user browsing elsewhere is not disturbed.
        /// </summary>
        public void RefreshLocalFolder()
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                if (MediaVM.CurrentFolder != null && !string.IsNullOrWhiteSpace(MediaVM.CurrentFolder.FolderPath))
                {
                    if (MediaVM.CurrentFolder.FolderPath == MediaVM.SysDefaultFolderPath)
                    {
                        MediaVM.RefreshLoad(MediaVM.CurrentFolder, 1);
                    }
                }
            });
        }
        private RelayCommand<string> selectTypeFolder;
        public RelayCommand<string> SelectTypeFolder
        {
            get
            {
                // Remembers the type and opens page 1 of that cloud folder with the current search
                // text.
                return selectTypeFolder ?? (selectTypeFolder = new RelayCommand<string>(
                    str =>
                    {
                        tempFolderType = str;
                        CurrentFolder = new FolderViewModel();
                        if (str == "0")
                        {
                            CurrentFolder.FolderType = FolderViewModel.FolderTypes.cloudjpg;
                        }
                        else if (str == "1")
                        {
                            CurrentFolder.FolderType = FolderViewModel.FolderTypes.cloudmp4;
                        }
                        loadFilesFromOss(CurrentFolder, 1, nameLike_Clound);
                    }));
            }
        }
        public string nameLike_Clound = "";
        private RelayCommand<string> searchCloundFile;    //搜索图片和视频
        public RelayCommand<string> SearchCloundFile
        {
            get
            {
                return searchCloundFile ?? (searchCloundFile = new RelayCommand<string>(
                    name =>
                    {
                        nameLike_Clound = name;
                        // Only the page number is reset here; the load below reads page 1.
                        Set<int>("CurrentFolderPage", ref currentFolderPage, 1);
                        // 在云文件夹中搜索(与选择云文件夹相同)
                        SelectFolderBase.Execute(0);
                    }));
            }
        }

        /// <summary>
        /// 获取云图片和云视频的List列表；
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="curpage"></param>
        public void loadFilesFromOss(FolderViewModel folder, int curpage, string nameLike)
        {
            // Lists one page of cloud files, with 20 per page, filtered by name and by the
            // folder's image or video type. Nothing is fetched unless the user is logged in. The
            // collection is still cleared.
            CurrentFolderFiles.Clear();
            if (IsUserLogin)
            {
                // pageBo stays false until the first item is posted, so page changes made through
                // CurrentFolderPage during the fetch do not start another load.
                pageBo = false;
                Task.Factory.StartNew(() =>
                {
                    if (Singleton<WebClientModel>.Instance().GetToken())
                    {
                        ret_data_listFiles lfs = Singleton<WebClientModel>.Instance().ListFiles(nameLike, folder.FolderType == FolderViewModel.FolderTypes.cloudjpg ? "jpg" : "mp4", 20, curpage);
                        if (lfs != null)
                        {
                            FileViewModel.FileType _ft = FileViewModel.FileType.cloudjpg;
                            if (folder.FolderType == FolderViewModel.FolderTypes.cloudmp4)
                            {
                                _ft = FileViewModel.FileType.cloudmp4;
                            }
                            // Items are posted to the dispatcher after this reset and at the same
                            // priority, so the reset runs before any of them is added.
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                CurrentTotalFiles = lfs.total;
                                folder.FileCounts = lfs.list.Count;
                                folder.FolderSize = 0;
                                CurrentFolderFiles.Clear();
                                IsLoadingNotEnable = false;
                            }), null);
                            for (int i = 0; i < lfs.list.Count; i++)
                            {
                                ret_data_listFiles_listitem item = lfs.list[i];
                                FileViewModel fvm = new FileViewModel();
                                fvm.CloudInfo = item;
                                if (item.fileName != null)
                                {
                                    // The display name is the last '/' segment of the cloud path.
                                    // Example: "a/b/c.jpg" becomes "c.jpg".
                                    string[] arr = item.fileName.Split('/');
                                    if (arr != null)
                                    {
                                        fvm.Name = arr[arr.Length - 1];
                                    }
                                }
                                else
                                {
                                    fvm.Name = $"__.{folder.FolderType}";
                                }
                                fvm.CloudPath = item.fileUrl;
                                fvm.FileTp = _ft;
                                // The cloud size is divided by 1024 once, whereas local files
                                // divide by 1024 twice.
                                fvm.Size = (Convert.ToInt64(item.fileSize) / 1024.0);
                                fvm.Time = TimeHelper.GetDateTime(item.createTime);
                                fvm.Parent = folder;
                                fvm.OnFileDoubleClick += Fvm_OnFileDoubleClick;
                                if (!string.IsNullOrWhiteSpace(item.fileImgName))
                                {
                                    try
                                    {
                                        // The thumbnail object is copied into memory in 1024-byte
                                        // reads before decoding. A failed decode is ignored, a
                                        // failed download is logged, and the file is listed
                                        // without a thumbnail in both cases.
                                        using (Stream stream = Singleton<WebClientModel>.Instance().osscli().GetObject(item.fileBucket, item.fileImgName).Content)
                                        {
                                            byte[] buff = new byte[1024];
                                            MemoryStream ms = new MemoryStream();
                                            int read;
                                            while ((read = stream.Read(buff, 0, 1024)) != 0)
                                            {
                                                ms.Write(buff, 0, read);
                                            }
                                            try
                                            {
                                                ms.Seek(0, SeekOrigin.Begin);
                                                BitmapFrame frame = BitmapFrame.Create(ms);
                                                fvm.ThumbNail = frame;
                                            }
                                            catch (Exception) { }
                                        }
                                    }
                                    catch (Exception ex) { LogHelper.WriteLog("MainViewModel.cs-loadFilesFromOss:", ex); }
                                }
                                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    folder.FolderSize += fvm.Size;
                                    CurrentFolderFiles.Add(fvm);
                                    pageBo = true;
                                    // This assignment goes through the page setter, which starts
                                    // another load only when the number differs from the page
                                    // stored there.
                                    CurrentFolderPage = curpage;
                                }), null);
                            }
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                IsLoadingNotEnable = true;
                            }), null);
                        }
                    }
                    else
                    {
                        // When the token cannot be obtained, paging is re-enabled and the total is
                        // reported as zero.
                        pageBo = true;
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            CurrentTotalFiles = 0;
                        }), null);
                    }
                });
            }
        }
        public string nameLike_Local = "";
        private RelayCommand<string> searchLocalFile;    //搜索图片和视频
        public RelayCommand<string> SearchLocalFile
        {
            get
            {
                return searchLocalFile ?? (searchLocalFile = new RelayCommand<string>(
                    name =>
                    {
                        nameLike_Local = name;
                        // Only the page number is reset here; the load below reads page 1.
                        Set<int>("CurrentFolderPage", ref currentFolderPage, 1);
                        // 在本地文件夹中搜索(与选择本地文件夹相同)
                        SelectFolderBase.Execute(1);
                    }));
            }
        }

        /// <summary>
        /// 获取本地的图片和视频List列表；
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="curpage"></param>
        public void loadFolderFiles(FolderViewModel folder, int curpage, string nameLike)
        {
            pageBo = false;
            folder.FileCounts = 0;
            folder.FolderSize = 0;
            string folderpath = folder.FolderPath;
            CurrentFolderFiles.Clear();
            IsLoadingNotEnable = false;
            Task.Factory.StartNew(() =>
            {
                if (!Directory.Exists(folderpath))
                {
                    Directory.CreateDirectory(folderpath);
                }
                string[] fullFiles = Directory.GetFiles(folderpath);
                List<FileInfo> fileList = new List<FileInfo>();
                if (fullFiles != null)
                {
                    // With empty search text every file is kept. Otherwise a file is kept when its
                    // name contains the text (case-sensitive) or when the text equals its creation
                    // date formatted as yyyyMMdd.
                    for (int i = fullFiles.Length - 1; i >= 0; i--)
                    {
                        FileInfo finfo = new FileInfo(fullFiles[i]);
                        if (string.IsNullOrWhiteSpace(nameLike))
                        {
                            fileList.Add(finfo);
                            continue;
                        }
                        if (finfo.Name.IndexOf(nameLike) > -1 || finfo.CreationTime.ToString("yyyyMMdd") == nameLike)
                        {
                            fileList.Add(finfo);
                            continue;
                        }
                    }
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // The total counts every matching file, including ones with other
                        // extensions that the page will not show.
                        CurrentTotalFiles = fileList.Count;
                    }), null);
                    fileList = fileList.OrderByDescending(f => f.CreationTime).ToList();
                    // Page p covers sorted positions (p-1)*20 through p*20-1. Example: page 3
                    // reads positions 40 to 59 and stops early at the end of the list.
                    for (int i = (curpage - 1) * 20; i < curpage * 20; i++)
                    {
                        if (i > fileList.Count - 1)
                        {
                            break;
                        }
                        FileInfo finfo = fileList[i];
                        string fext = finfo.Extension.ToUpper();
                        // Only .JPG and .MP4 files are listed. Other files inside the page window
                        // still use a position, so a page can show fewer than 20 items.
                        if (fext == ".JPG" || fext == ".MP4")
                        {
                            FileViewModel fvm = new FileViewModel();
                            fvm.Name = finfo.Name;
                            fvm.Path = finfo.FullName;
                            // FileType 0 is used for JPG and 1 for MP4, matching the extension
                            // checked above.
                            fvm.FileTp = (FileViewModel.FileType)(fext == ".JPG" ? 0 : 1);
                            fvm.Size = (finfo.Length / 1024.0 / 1024.0);
                            fvm.Time = finfo.CreationTime;
                            fvm.Parent = folder;
                            fvm.OnFileDoubleClick += Fvm_OnFileDoubleClick;
                            // Builds a 100x75 shell thumbnail, encodes it as PNG in memory and
                            // decodes it as a WPF frame so it can be bound.
                            using (Bitmap tp = WindowsThumbnailProvider.GetThumbnail(finfo.FullName, 100, 75, ThumbnailOptions.None))
                            {
                                MemoryStream ms = new MemoryStream();
                                tp.Save(ms, ImageFormat.Png);
                                ms.Seek(0, SeekOrigin.Begin);
                                BitmapFrame bf = BitmapFrame.Create(ms);
                                fvm.ThumbNail = bf;
                            }
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                folder.FileCounts += 1;
                                folder.FolderSize += fvm.Size;
                                CurrentFolderFiles.Add(fvm);
                            }), null);
                        }
                    }
                }
                // Subfolders are added on every page and inserted at the front, so they appear
                // above the files in reverse order of the directory listing.
                string[] fullDirs = Directory.GetDirectories(folderpath);
                if (fullDirs != null)
                {
                    for (int i = 0; i < fullDirs.Length; i++)
                    {
                        DirectoryInfo dinfo = new DirectoryInfo(fullDirs[i]);
                        FileViewModel fvm = new FileViewModel();
                        fvm.Name = dinfo.Name;
                        fvm.Path = dinfo.FullName;
                        fvm.FileTp = FileViewModel.FileType.folder;
                        fvm.Time = dinfo.CreationTime;
                        fvm.Parent = folder;
                        fvm.OnFileDoubleClick += Fvm_OnFileDoubleClick;
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            folder.FileCounts += 1;
                            CurrentFolderFiles.Insert(0, fvm);
                        }), null);
                    }
                }
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    CurrentFolderPage = curpage;
                    pageBo = true;
                    IsLoadingNotEnable = true;
                }), null);
            });
        }
        /// <summary>
        /// Opening a folder loads page 1 of it with the local search text and remembers it. Opening
        /// a file broadcasts "FileDoubleClick" and selects it.
        /// </summary>
        private void Fvm_OnFileDoubleClick(object sender, EventArgs e)
        {
            FileViewModel fvm = sender as FileViewModel;
            if (fvm.FileTp == FileViewModel.FileType.folder)
            {
                CurrentFolder = new FolderViewModel();
                CurrentFolder.FolderPath = tempFolderPath = fvm.Path;
                loadFolderFiles(CurrentFolder, 1, nameLike_Local);
                CurrentFile = null;
            }
            else
            {
                Messenger.Default.Send<FileViewModel>(fvm, "FileDoubleClick");
                CurrentFile = fvm;
            }
        }
        #endregion

        #region 修改页码

        public int CurrentTotalFiles
        {
            get
            {
                return currentTotalFiles;
            }
            set
            {
                if (currentTotalFiles != value)
                {
                    currentTotalFiles = value;
                    RaisePropertyChanged("CurrentTotalFiles");
                }
            }
        }
        private int currentTotalFiles = 0;
        /// <summary>
        /// False while a loader is still fetching. It prevents the page setter from starting an
        /// overlapping load.
        /// </summary>
        private bool pageBo = true;
        public int CurrentFolderPage               //最好检查一下数值是否合法；
        {
            get
            {
                return currentFolderPage;
            }
            // A different page number triggers a load only while paging is allowed. Folder types
            // whose enum value is below 2 load from disk and the rest from the cloud. The load
            // starts before the field is stored, and the stored value changes even when no load
            // runs.
            set
            {
                if (currentFolderPage != value&&pageBo)
                {
                    if ((int)CurrentFolder.FolderType < 2)
                    {
                        loadFolderFiles(CurrentFolder, value, nameLike_Local);
                    }
                    else
                    {
                        loadFilesFromOss(CurrentFolder, value,nameLike_Clound);
                    }
                }
                Set<int>("CurrentFolderPage", ref currentFolderPage, value);
            }
        }
        private int currentFolderPage = 1;
        #endregion

        #region 方法一
        public bool AutoGain
        {
            get
            {
                return autoGain;
            }
            set
            {
                Set<bool>("AutoGain", ref autoGain, value);
            }
        }
        /// <summary>
        /// Starts from the application configuration value.
        /// </summary>
        private bool autoGain = AppConfig.AutoGain;
        private RelayCommand gainTempValueChangedCommand;
        public RelayCommand GainTempValueChangedCommand
        {
            get
            {
                return gainTempValueChangedCommand ??
                    (gainTempValueChangedCommand = new RelayCommand(
                        () => ExecuteGainTempValueChangedCommand()
                    ));
            }
        }
        private void ExecuteGainTempValueChangedCommand()
        {
        }

        private RelayCommand _wideTempValueChangedCommand;
        public RelayCommand WideTempValueChangedCommand
        {
            get
            {
                return _wideTempValueChangedCommand ??
                    (_wideTempValueChangedCommand = new RelayCommand(
                        ExecuteWideTempValueChangedCommand
                        ));
            }
        }
        /// <summary>
        /// Runs the wide-temperature update on the UI thread, or posts it there.
        /// </summary>
        public void ExecuteWideTempValueChangedCommand()
        {
            DispatcherHelper.CheckBeginInvokeOnUI(WideTempUpdate);
        }
        private void WideTempUpdate()
        {
            // Always sends manual wide temperature, with auto set to false, along with the current
            // bounds, to both the device and the analysis view.
            _deviceVM.ServerAccessor.SetAGCParam(false, _irparam.WideUpperTemp, _irparam.WideLowerTemp);
            _analysisVM.SetWideTemp(false, _irparam.WideUpperTemp, _irparam.WideLowerTemp);
        }

        private RelayCommand colorIndexCommand;
        public RelayCommand ColorIndexCommand
        {
            get
            {
                return colorIndexCommand ??
                    (colorIndexCommand = new RelayCommand(
                        ExecuteColorIndexCommand
                        ));
            }
        }
        /// <summary>
        /// The palette update runs on a background task, so the command returns at once.
        /// </summary>
        private void ExecuteColorIndexCommand()
        {
            Task.Factory.StartNew(UpdateImagePalette); //就是调色盘；
        }
        private object anaimglocker = new object();
        private object imagePaletteUpdateLock = new object();
        private void UpdateImagePalette()
        {
            // The lock keeps palette updates from overlapping when the command fires quickly. The
            // device, the analysis view and the canvas refresh then see changes in the same order.
            lock (imagePaletteUpdateLock)
            {
                _deviceVM.ServerAccessor.SetColorPalette(_irparam.Palette);
                _analysisVM.SetColorPalette(_irparam.Palette);
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    Messenger.Default.Send<object>(null, Token.RefreshCanvasToken);
                });
            }
        }

        #endregion

        private bool isContrast = false;
        public bool IsContrast
        {
            get
            {
                return isContrast;
            }
            set
            {
                // The analysis view is updated before this property stores the value and notifies
                // its bindings.
                AnalysisVM.IsContrast = value;
                Set<bool>("IsContrast", ref isContrast, value);
            }
        }
        private RelayCommand<bool> switchContrast;
        public RelayCommand<bool> SwitchContrast
        {
            get
            {
                return switchContrast ?? (switchContrast = new RelayCommand<bool>(
                    bo =>
                    {
                        // Only broadcasts the toggle. Handlers elsewhere change IsContrast.
                        Messenger.Default.Send<bool>(bo, NotificationMsg.SwitchContrastEvent); //---对比-IsContrast;
                    }));
            }
        }


        /// <summary>
        /// Warns the user when the free space on the drive of the configured directory, scaled by
        /// 1024, is below the configured space threshold. It only warns and does not stop anything.
        /// </summary>
        public void DiskSpaceCheck()
        {
            var free = DiskHelper.GetHardDiskFreeSpace(Path.GetPathRoot(ConfigureManage.GetDirectoryPath()));
            if(free * 1024 < ConfigureManage.GetSpace())
            {
                StringWindow.Show(App.GetDynamicString("SavingGtRemaingStr"), null);
            }
        }

        /// <summary>
        /// mini-map
        /// </summary>
        private Thickness minMargin;
        public Thickness MinMargin
        {
            get
            {
                return minMargin;
            }
            set
            {
                Set<Thickness>("MinMargin", ref minMargin, value);
            }
        }
        private Thickness maxMargin;
        public Thickness MaxMargin
        {
            get
            {
                return maxMargin;
            }
            set
            {
                Set<Thickness>("MaxMargin", ref maxMargin, value);
            }
        }

        /// <summary>
        /// 控制MiniMap的显示状态
        /// </summary>
        private Visibility mmVisibility = System.Windows.Visibility.Collapsed;
        /// <summary>
        /// The mini-map starts collapsed.
        /// </summary>
        public Visibility MMVisibility
        {
            get
            {
                return mmVisibility;
            }
            set
            {
                Set<Visibility>("MMVisibility", ref mmVisibility, value);
            }
        }

        #region Pass-Fusion Offset
        private RelayCommand increaseXFusionOffsetCommand;

        public RelayCommand IncreaseXFusionOffsetCommand
        {
            get
            {
                return increaseXFusionOffsetCommand ?? (increaseXFusionOffsetCommand = new RelayCommand(() =>
                {
                    // Each of the four offset commands passes its own fixed code to
                    // SetFusionOffset. The call is skipped when DeviceVM is null.
                    DeviceVM?.SetFusionOffset(3);
                }));
            }
        }

        private RelayCommand reduceXFusionOffsetCommand;

        public RelayCommand ReduceXFusionOffsetCommand
        {
            get
            {
                return reduceXFusionOffsetCommand ?? (reduceXFusionOffsetCommand = new RelayCommand(() =>
                {
                    DeviceVM?.SetFusionOffset(4);
                }));
            }
        }

        private RelayCommand increaseYFusionOffsetCommand;

        public RelayCommand IncreaseYFusionOffsetCommand
        {
            get
            {
                return increaseYFusionOffsetCommand ?? (increaseYFusionOffsetCommand = new RelayCommand(() =>
                {
                    DeviceVM?.SetFusionOffset(1);
                }));
            }
        }

        private RelayCommand reduceYFusionOffsetCommand;

        public RelayCommand ReduceYFusionOffsetCommand
        {
            get
            {
                return reduceYFusionOffsetCommand ?? (reduceYFusionOffsetCommand = new RelayCommand(() =>
                {
                    DeviceVM?.SetFusionOffset(2);
                }));
            }
        }
        #endregion

        #region Set Default
        private RelayCommand setDefault;
        public RelayCommand SetDefault
        {
            get
            {
                // Resets fusion strength to 50 and both offsets to 0, then sends the offsets to
                // the device. Any error is swallowed, so a failed device call leaves the local
                // values reset.
                return setDefault ?? (setDefault = new RelayCommand(() =>
                {
                    try
                    {
                        IrParamModel.StrengthValue = 50;
                        DeviceVM.Device.XDistance = 0;
                        DeviceVM.Device.YDistance = 0;
                        DeviceVM.ServerAccessor.SetXFuseOffset((int)_deviceVM.Device.XDistance);
                        DeviceVM.ServerAccessor.SetYFuseOffset((int)_deviceVM.Device.YDistance);
                    }
                    catch (Exception) { }
                }));
            }
        }
        #endregion

        private ICommand fusionStrengthChangedCmd;

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public ICommand FusionStrengthChangedCmd
        {
            get
            {
                if (fusionStrengthChangedCmd == null)
                {
                    fusionStrengthChangedCmd = new RelayCommand(this.PerformFusionStrengthChangedCmd);
                }
                return fusionStrengthChangedCmd;
            }
        }

        /// <summary>
        /// Sends the current fusion strength from the shared parameter model to the device.
        /// </summary>
        private void PerformFusionStrengthChangedCmd()
        {
            DeviceVM.ServerAccessor.SetMsxStrength(IrParamModel.StrengthValue);
        }
    }
}
