/*
 * Backs the settings screen. It searches the network for devices through CamSearchHelper on a
 * background thread, collects unique results into a bound collection, and switches the live
 * RealTimeViewModel to a chosen device, saving its address and port to an XML file. It also passes
 * storage-plan settings (directory, space) to a CoveragePlanThread, tracks the temperature unit
 * and reports old and new units through NotifyTempUnitChanged, and exposes upgrade-indicator
 * visibility and help text. Search results reach the UI collection only through the dispatcher,
 * and the outcome of adding a device is broadcast through the MVVM Light Messenger rather than
 * returned to the view.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using PCB_Client.Common;
using PCB_Client.Models;

namespace PCB_Client
{
    #region ConfigurationViewModel
    /// <summary>
    /// ConfigurationViewModel
    /// </summary>
    public class ConfigurationViewModel : ViewModelBase
    {
        #region Members

        /// <summary>
        /// Live device view model that AddDevice stops, repoints and restarts; SearchDevice
        /// compares each result's Url against its current device to mark the connected one.
        /// </summary>
        private readonly RealTimeViewModel _device;

        /// <summary>
        /// Readonly, so views bound to SearchResult keep the same instance; a new search clears it
        /// instead of replacing it.
        /// </summary>
        private readonly ObservableCollection<DeviceModel> _searchResult = new ObservableCollection<DeviceModel>();

        /// <summary>
        /// Created once in the constructor; the storage-strategy methods below only forward to it
        /// or read from it.
        /// </summary>
        private CoveragePlanThread _planThread;

        private DeviceModel _selectedItem;
        /// <summary>
        /// The <see cref="SearchAddCommand" /> property's name.
        /// </summary>
        public const string SearchAddCommandPropertyName = "SearchAddCommand";

        /// <summary>
        /// The <see cref="SearchCommand" /> property's name.
        /// </summary>
        public const string SearchCommandPropertyName = "SearchCommand";

        private RelayCommand searchaddCommand;

        private RelayCommand searchCommand;

        /// <summary>
        /// Unit reported as OldTempUnit on the next TempRadioBtnCommand; it holds the unit in
        /// effect before the latest selection.
        /// </summary>
        private TemperatureUnit _oldTemperatureUnit;
        /// <summary>
        /// 设置界面温度单位选择
        /// </summary>
        private TemperatureUnit currentTemperatureUnit;
        /// <summary>
        ///  设置界面温度单位UI显示
        /// </summary>
        private string currentTempUnitDesString;
        /// <summary>
        /// Raised only from TempRadioBtnCommand, never from the CurrentTemperatureUnit setter, so
        /// subscribers hear about a change only when the command runs.
        /// </summary>
        public event Action<TempUnitChangeModel> NotifyTempUnitChanged;
        private ICommand tempRadioBtnCommand;
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the ConfigurationViewModel class.
        /// </summary>
        public ConfigurationViewModel(RealTimeViewModel device)
        {
            _device = device;
            _planThread = new CoveragePlanThread();
        }

        #endregion

        #region Properties
        /// <summary>
        /// Information concerning the device
        /// </summary>
        public RealTimeViewModel Device
        {
            get { return _device; }
        }

        /// <summary>
        /// devices searched
        /// </summary>
        public ObservableCollection<DeviceModel> SearchResult
        {
            get { return _searchResult; }
        }

        /// <summary>
        /// choose which device to add
        /// </summary>
        public DeviceModel SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    RaisePropertyChanged("SelectedItem");
                }
            }
        }
        
        /// <summary>
        ///  设置界面温度单位选择属性
        /// </summary>
        public TemperatureUnit CurrentTemperatureUnit
        {
            get
            {
                return currentTemperatureUnit;
            }
            set
            {
                currentTemperatureUnit = value;
                AppConfig.TemperatureUnit = value;
                // Must follow the field assignment above, because CurrentTempUnitDesString
                // switches on currentTemperatureUnit; reversed, the stored label would belong to
                // the previous unit.
                AppConfig.TemperatureUnitDesString = CurrentTempUnitDesString;
                RaisePropertyChanged(() => CurrentTemperatureUnit);
                RaisePropertyChanged(() => CurrentTempUnitDesString);
            }
        }
        /// <summary>
        /// 设置界面温度单位选择对应UI显示名称属性
        /// </summary>
        public string CurrentTempUnitDesString
        {
            get
            {
                switch (currentTemperatureUnit)
                {
                    case TemperatureUnit.centigrade:
                        return App.GetDynamicString("UnitCStr");
                    case TemperatureUnit.fahrenheit:
                        return App.GetDynamicString("UnitFStr");
                    case TemperatureUnit.kelvin:
                        return App.GetDynamicString("UnitKStr");
                    default:
                        // Units other than the three listed fall back to the stored label field.
                        return currentTempUnitDesString;
                }
            }
        }

        /// <summary>
        /// A command for adding device
        /// </summary>
        public RelayCommand SearchAddCommand
        {
            get
            {
                // Created on first access and cached, so every binding shares one command
                // instance.
                return searchaddCommand
                    ?? (searchaddCommand = new RelayCommand(OnSearchAddCommandExecute));
            }
        }

        /// <summary>
        /// A command for searching device
        /// </summary>
        public RelayCommand SearchCommand
        {
            get
            {
                return searchCommand
                    ?? (searchCommand = new RelayCommand(OnSearchCommandExecute));
            }
        }

        public ICommand TempRadioBtnCommand
        {
            get
            {
                if (tempRadioBtnCommand == null)
                {
                    // Reports the transition and then makes the current unit the baseline.
                    // Example: after SetTemperatureUnit(centigrade), a binding selects fahrenheit
                    // and the command runs: subscribers get Old=centigrade, New=fahrenheit, and
                    // _oldTemperatureUnit becomes fahrenheit for the next change.
                    tempRadioBtnCommand = new RelayCommand(() =>
                    {
                        if (NotifyTempUnitChanged != null)
                        {
                            NotifyTempUnitChanged(new TempUnitChangeModel() { OldTempUnit = _oldTemperatureUnit, NewTempUnit = CurrentTemperatureUnit });
                        }
                        _oldTemperatureUnit = CurrentTemperatureUnit;
                    });
                }

                return tempRadioBtnCommand;
            }
        }
        #endregion

        #region Private Methods

       

        /// <summary>
        /// The action of search device
        /// </summary>
        void SearchDevice(int devtype, string m_sername, string m_url, IntPtr m_mac, ushort m_webport, ushort m_localport, string m_submask, string m_getway, string m_multiip, string m_dns, ushort m_multiport, int channel)
        {
            var sb = new StringBuilder();
            // Reads six bytes from the native MAC buffer and joins them as upper-case hex pairs.
            // Example: bytes 0x0A,0x1B,0x2C,0x3D,0x4E,0x5F give "0A-1B-2C-3D-4E-5F".
            for (int i = 0; i < 6; i++)
            {
                sb.Append(Marshal.ReadByte(m_mac + i).ToString("X2")); //X2来16进制显示  X是大写
                if (i != 5)
                {
                    sb.Append("-");
                }
            }

            var info = new DeviceModel
            {
                DevType = devtype,
                Name = m_sername,
                Url = m_url,
                MAC = sb.ToString(),
                WebPort = m_webport,
                Port = m_localport,
                NetMask = m_submask,
                GateWay = m_getway,
                MultiIp = m_multiip,
                DNS = m_dns,
                MultiPort = m_multiport,
                Channel = channel
            };

            // Marks the result that matches the device currently in use so the list can show it as
            // chosen.
            if (info.Url == _device.Device.Url)
            {
                info.IsChosen = true;
            }

            // The search callback is passed to CAMSEAR_Searchcam from a worker thread, so the
            // collection, which WPF bindings observe, is changed only on the UI dispatcher.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                try
                {
                    if (_searchResult.Count > 0)
                    {
                        // A device answering more than once is added only once; duplicates are
                        // detected by the Url and MAC pair together.
                        if (_searchResult.Any(d => d.Url == info.Url && d.MAC == info.MAC))
                            return;
                    }
                    _searchResult.Add(info);
                }
                catch (Exception)
                {
                    // ignored
                }
            });
        }

        /// <summary>
        /// add device
        /// </summary>
        void OnSearchAddCommandExecute()
        {
            var isAdd = false;
            var showMessage = "";
            // With no selection, nothing is attempted and a failure message with Result=false is
            // still sent.
            if (SelectedItem == null)
            {
                showMessage = App.GetDynamicString("ChooseDeviceStr");
            }
            else
            {
                isAdd = AddDevice(SelectedItem);

                if (isAdd)
                {
                    showMessage = App.GetDynamicString("DeviceAddedStr");
                    if (SearchResult != null)
                    {
                        // Only one entry stays marked: all flags are cleared before the selected
                        // one is set.
                        foreach (var t in SearchResult)
                        {
                            t.IsChosen = false;
                        }
                    }

                    SelectedItem.IsChosen = true;
                }
                else
                {
                    showMessage = App.GetDynamicString("DeviceNotAddStr");
                }
            }
            
            var msg = new MessengerInfo() { Result = isAdd, Text = showMessage };
            // Sent on every path under the "AddDeviceResult" token; the view learns the outcome
            // only through this message.
            Messenger.Default.Send(msg, "AddDeviceResult");

        }

        #region Search
        /// <summary>
        /// 搜索网络中的设备
        /// </summary>
        void OnSearchCommandExecute()
        {
            // Clearing happens here on the UI thread, before the worker thread starts adding new
            // results.
            SearchResult.Clear();
            // Cleanup runs before Startup so that a repeated search starts from freshly
            // initialised search resources.
            CamSearchHelper.CAMSEAR_Cleanup();// 释放cam_search资源
            CamSearchHelper.CAMSEAR_Startup();//初始化资源
            Messenger.Default.Send(new ProgressBarInfo() { Type = 3, Txt = App.GetDynamicString("SearchDeviceStr") }, NotificationMsg.ProgressBarShow);

            var thread = new Thread(() =>
            {
                // Runs on the worker thread, so the UI stays responsive. The close message is sent
                // from this thread only after the search call returns.
                CamSearchHelper.CAMSEAR_Searchcam(1500, SearchDevice, null);
                Messenger.Default.Send(new ProgressBarInfo() { Type = 3, Txt = App.GetDynamicString("SearchDeviceStr") },
                    NotificationMsg.ProgressBarClose);
            });
            thread.Start();
        }
        #endregion

        /// <summary>
        /// add a device
        /// </summary>
        /// <param name="deviceInfo">device description</param>
        /// <returns>whether the device was added</returns>
        public bool AddDevice(DeviceModel deviceInfo)
        {
            // The only failure path; once _device exists the method returns true.
            if (_device == null)
            {
                return false;
            }

            // The old connection is torn down before the address changes, and the service restarts
            // only after the new Url, Port, Name and NetMask are copied. Other DeviceModel fields
            // such as MAC or ports are not copied.
            _device.IsNewAdd = true;

            //stop, close the old client
            _device.ServerAccessor.ClientMessageClose();

            _device.ServerAccessor.StopClientJpegCap();
            _device.StopService();

            _device.Device.Url = deviceInfo.Url;
            _device.Device.Port = deviceInfo.Port;
            _device.Device.Name = deviceInfo.Name;
            _device.Device.NetMask = deviceInfo.NetMask;
            _device.StartService();

            // Saves the live device's values, which now equal the chosen ones for Url and Port.
            SaveProfile(_device.Device);
            return true;
        }

        /// <summary>
        /// save the device profile
        /// </summary>
        /// <param name="deviceInfo">device description</param>
        public void SaveProfile(DeviceModel deviceInfo)
        {
            //Get configure file
            var path = AppDomain.CurrentDomain.BaseDirectory + @"ConfigureFile\ConfigureFile.xml";

            // With no configuration file, nothing is saved and no error is reported.
            if (!System.IO.File.Exists(path))
                return;

            var profileDoc = XElement.Load(path);

            var devices = from ele in profileDoc.Elements("DeviceInformation")
                          select ele;

            // Only the first DeviceInformation element is updated, and it must have Url and Port
            // children. With no such element the file is still written back unchanged.
            if (devices.Count() > 0)
            {
                var device = devices.First();
                device.Element("Url").Value = deviceInfo.Url.ToString();
                device.Element("Port").Value = deviceInfo.Port.ToString();
            }
            profileDoc.Save(path);
        }
        #endregion
        #region storage strategy

        /// <summary>
        /// 启动计划线程。
        /// </summary>
        public void StartPlanThread()
        {
            _planThread.Start();
        }

        /// <summary>
        /// 停止计划线程。
        /// </summary>
        public void StopPlanThread()
        {
            _planThread.Stop();
        }

        /// <summary>
        /// 设置目录路径。
        /// </summary>
        /// <param name="path">目录路径。</param>
        public void SetDirectoryPath(string path)
        {
            // Paths that do not exist are ignored, and the plan thread keeps its previous
            // directory.
            if (!System.IO.Directory.Exists(path))
            {
                return;
            }
            _planThread.SetDirectoryPath(path);
        }

        /// <summary>
        /// 设置空间。
        /// </summary>
        /// <param name="size">空间大小(MB)，空间小于零, 设置上限不会被设置进去。</param>
        public void SetSpace(double size)
        {
            // Negative sizes are ignored; zero and positive values (MB) are passed on.
            if (size < 0)
            {
                return;
            }
            _planThread.SetSpace(size);
        }

        public void SetTemperatureUnit(TemperatureUnit unit)
        {
            // Sets the baseline and the current unit together, so the next command reports a
            // change from this unit rather than from an earlier one.
            _oldTemperatureUnit = CurrentTemperatureUnit = unit;
        }

        /// <summary>
        /// 获取目录路径。
        /// </summary>
        /// <returns>目录路径。</returns>
        public string GetDirectoryPath()
        {
            return _planThread.DirPath;
        }

        /// <summary>
        /// 获取空间。
        /// </summary>
        /// <returns>空间大小(MB)。</returns>
        public double GetSpace()
        {
            return _planThread.Space;
        }
         

        public double GetDiskTotalSpace()
        {
            return _planThread.DiskTotalSpace;
        }

        #endregion

        private string helpText = "";
        /// <summary>
        /// 状态栏显示
        /// </summary>
        public string HelpText { get { return helpText; } set { Set("HelpText", ref helpText, value); } }

        private Visibility isSoftUpgrade = Visibility.Hidden;
        /// <summary>
        /// 软件是否更新成功
        /// </summary>
        public Visibility IsSoftUpgrade
        {
            get { return isSoftUpgrade; }
            set
            {
                if (isSoftUpgrade != value)
                {
                    isSoftUpgrade = value;
                    RaisePropertyChanged("IsSoftUpgrade");
                }
            }
        }

        private Visibility isFirmUpgrade = Visibility.Hidden;
        /// <summary>
        /// 固件是否更新成功
        /// </summary>
        public Visibility IsFirmUpgrade
        {
            get { return isFirmUpgrade; }
            set
            {
                if (isFirmUpgrade != value)
                {
                    isFirmUpgrade = value;
                    RaisePropertyChanged("IsFirmUpgrade");
                }
            }
        }

        /// <summary>
        /// 设置升级状态栏是否显示
        /// </summary>
        /// <param name="softUpgrade">软件升级是否选择,null为不动</param>
        /// <param name="firmUpgrade">固件升级是否选择,null为不动</param>
        public void SetUpgrade(bool? softUpgrade, bool? firmUpgrade)
        {
            // A null argument leaves that indicator as it is. True gives Visible, and false gives
            // Hidden, which keeps its layout space.
            if (softUpgrade.HasValue)
            {
                IsSoftUpgrade = softUpgrade.Value ? Visibility.Visible : Visibility.Hidden;
            }
            if (firmUpgrade.HasValue)
            {
                IsFirmUpgrade = firmUpgrade.Value ? Visibility.Visible : Visibility.Hidden;
            }
        }

        /// <summary>
        /// Newline-separated shortcut list. ChHelp holds the same thirteen shortcuts in the same
        /// order.
        /// </summary>
        public static string EnHelp = "Ctrl+Up → increase the temperature range lower limit\nCtrl+Down → reduce temperature range lower limit\nCtrl+Left → reduce fusion strength\nCtrl+Right → increase fusion strength\nUp →visible light offset up\nDown →visible light offset down\nLeft → visible light offset left\nRight → visible light offset right\nSpace → exchange visible and infrared\nC → capture picture\nR → Start/Stop Record\nP → change colorpalette\nM → One key leak";
        public static string ChHelp = "Ctrl+Up → 增加温宽下限值\nCtrl+Down → 减少温宽下限\nCtrl+Left → 减少融合强度\nCtrl+Right → 增加融合强度\nUp → 可见光向上偏移\nDown → 可见光向下偏移\nLeft → 可见光向左偏移\nRight → 可见光向右偏移\nSpace → 切换可见光/红外\nC → 抓图快捷键\nR → 开始/结束录像\nP → 调色板快捷键\nM → 一键速查";
    }
    #endregion
}
