/*
 * Code-behind for the main window. It draws its own title bar: it drags the window, toggles
 * between filling the work area and a saved normal size, and scales the content against a
 * 1920x1080 design size. Keyboard shortcuts, popup buttons and file-list clicks are routed to the
 * MainViewModel held in DataContext. GlobalStaticModel.IsTextBoxEditing stops the key shortcuts
 * while a popup or text box has the user's input. MVVM Light Messenger links this window to other
 * views, and the SDKs start on Loaded and are shut down on Closing. Two background paths fetch a
 * notice page and, after the GETMAC message, a software update that ends by starting an external
 * updater.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.Messaging;
using PCB_Client.ChildWindow;
using PCB_Client.Common;
using PCB_Client.Helpers;
using PCB_Client.Models;
using PCB_Client.ViewModels;
using PCB_Client.WebService;
using Aliyun.OSS;
using Newtonsoft.Json;
using System.Windows.Threading;
using PCB.UI;

namespace PCB_Client
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        #region 事
        /// <summary>
        /// Lets OnGetMac start the version worker only on the first GETMAC message. Calling
        /// RunWorkerAsync again while the worker is still busy would throw.
        /// </summary>
        bool isFirstTime = true;
        #region 版本推送查詢
        /// <summary>
        /// The worker is wired in the constructor and started from OnGetMac. DoWork stores the
        /// server reply in versions and reports 1 or 0 through e.Result. RunWorkerCompleted then
        /// reads both to decide whether to offer an update.
        /// </summary>
        private System.ComponentModel.BackgroundWorker versionPushBackgroundWorker;
        #endregion
        #region 拖動窗口數據
        /// <summary>
        /// Set on a left press in the title area and cleared on release or double click.
        /// Grid_MouseMove moves the window only while this is true and the left button is still
        /// down.
        /// </summary>
        bool _mousedragflg;                                    //需要窗口和标题栏一起拖动标志
        /// <summary>
        /// Design size of the content. Window_SizeChanged divides the window size by these values
        /// to scale RootTransformScale, but only when the window is wider than baseWidth.
        /// </summary>
        double baseWidth = 1920;                               //窗口Content初始化大小
        double baseHeight = 1080;
        /// <summary>
        /// Used only to build the first rcnormal, a rectangle of this size centred in the work
        /// area.
        /// </summary>
        double minWidth = 1366;
        double minHeight = 768;
        /// <summary>
        /// The bounds to return to when leaving the full-work-area state. maxButton_Click saves the
        /// current bounds here before filling the screen, and reads them back when restoring or
        /// when a drag starts from the filled state.
        /// </summary>
        Rect rcnormal;                  //窗口当前size
        /// <summary>
        /// In the code, 1 is set whenever the window is sized to the work area (constructor,
        /// maxButton_Click, Window_SizeChanged), and 0 when it takes rcnormal's bounds. The max
        /// button icon is chosen from this value.
        /// </summary>
        int _windowState = 1;               //窗口状态 0最大化 1正常 10最大化移动和普通化移动
        /// <summary>
        /// Icon for the max button while _windowState is 1; WinFullImage below is shown while it is
        /// 0.
        /// </summary>
        BitmapImage WinBackImage = new BitmapImage(new Uri(@"pack://application:,,,/ShortCam II;component/Image/WinNavBar/winback.png"));
        BitmapImage WinFullImage = new BitmapImage(new Uri(@"pack://application:,,,/ShortCam II;component/Image/WinNavBar/winfull.png"));
        /// <summary>
        /// Set to the application base directory once the user accepts an update. The update zip is
        /// downloaded into this directory.
        /// </summary>
        string dpath = "";           //下载文件的保存路径
        /// <summary>
        /// Full path of the downloaded update zip. It is built in GetTokenFinishCallBack and handed
        /// to the updater process once the download reaches 100 percent.
        /// </summary>
        string appPath = "";          //下载的升级文件
        /// <summary>
        /// Written on the worker thread in DoWork. It is read later by RunWorkerCompleted and
        /// GetTokenFinishCallBack to get the version code, bucket and file path.
        /// </summary>
        WebService.ret_data_getLastestVersion versions;//服务器返回数据
        /// <summary>
        /// Held for the whole body of each capture task, so two capture tasks never write files or
        /// call CaptureIrPicture at the same time.
        /// </summary>
        object capatureLock = new object();

        #endregion

        /// <summary>
        /// Set on the UI thread before the capture task starts. It is cleared either by the capture
        /// callback or, when no capture was started, by the task itself. While it is true, the C
        /// key and the capture button do nothing.
        /// </summary>
        bool isCaptureing;
        #region 左侧panel的拖动锁定
        object imagePatternUpdateLock = new object();
        /// <summary>
        /// Stays true after a press until the pointer has moved past the system drag distance.
        /// Until then a plain click or a double click does not shrink or drag the window.
        /// Grid_MouseLeftButtonUp sets it back to true.
        /// </summary>
        bool _needMoveCheck = true;
        #endregion
        #endregion
        /// <summary>
        /// Set by OnFileDoubleClick. contrast_Checked reloads this file when the analysis view has
        /// nothing loaded.
        /// </summary>
        public FileViewModel CurrentFVM;//当前选中的视频文件或图片文件
        /// <summary>
        /// Measured relative to leftRootGrid at the title-bar press. Grid_MouseMove compares
        /// against it to apply the drag threshold.
        /// </summary>
        Point _mouseDownPoint;//鼠标左键按下的坐标
        public MainWindow()
        {
            InitializeComponent();
            // A background thread checks the network once, so this check does not delay showing
            // the window. Being a background thread, it does not keep the process alive.
            new System.Threading.Thread(CheckNetState) { IsBackground = true }.Start();
            Rect screenRc = System.Windows.SystemParameters.WorkArea;
            #region 内容拖动点击双击显示缩小以及加载时候窗口Size设置
            // The restore rectangle is centred in the work area. For example, a 1920x1040 work
            // area gives Left 277, Top 136, Width 1366, Height 768.
            rcnormal = new Rect((screenRc.Width - minWidth) / 2, (screenRc.Height - minHeight) / 2, minWidth, minHeight);
            // The window starts covering the whole work area, matching _windowState 1 below.
            Left = 0;
            Top = 0;
            Width = screenRc.Width;
            Height = screenRc.Height;
            _windowState = 1;//窗口是全屏状态
            #endregion

            #region 版本更新
            // Progress and cancellation are off. The worker only runs one query and hands its
            // result to the completion handler.
            versionPushBackgroundWorker = new System.ComponentModel.BackgroundWorker();
            versionPushBackgroundWorker.WorkerReportsProgress = false;
            versionPushBackgroundWorker.WorkerSupportsCancellation = false;
            versionPushBackgroundWorker.DoWork += VersionPushBackgroundWorker_DoWork;
            versionPushBackgroundWorker.RunWorkerCompleted += VersionPushBackgroundWorker_RunWorkerCompleted;
            #endregion

            #region 注册事件处理
            // Loaded starts the SDKs, ContentRendered starts the device service after the first
            // frame, and Closing tears everything down and ends the process.
            Loaded += MainWindow_Loaded;
            ContentRendered += MainWindow_ContentRendered;
            Closing += MainWindow_Closing;
            PreviewKeyDown += MainWindow_PreviewKeyDown;//主界面键盘事件
            PreviewKeyUp += MainWindow_PreviewKeyUp;
            MouseMove += MainWindow_MouseMove;//主界面鼠标移动事件
            MouseDown += MainWindow_MouseDown;//主界面鼠标按键事件 
            #endregion

            #region 全局Messager
            // The first GETMAC message starts the version-update query; any later ones are
            // ignored.
            Messenger.Default.Register<string>(this, "GETMAC", OnGetMac);
            //控制文件列表
            Messenger.Default.Register<FileViewModel>(this, "FileDoubleClick", OnFileDoubleClick);
            // UpdateText refreshes the logged-in user shown on the title bar, and
            // RecordResultEvent reports how a recording ended.
            Messenger.Default.Register<bool>(this, "UpdateText", OnUpdateText);
            Messenger.Default.Register<RecordResult>(this, NotificationMsg.RecordResultEvent, OnRecordOver);
            Messenger.Default.Register<string>(this, NotificationMsg.LanguageChanged, OnLanguageChangedEvent);
            #endregion

            // The notice check runs on a pool thread after a 30 second delay. CheckVersionUpdate
            // blocks on HTTP results with .Result, so it must stay off the UI thread.
            Task.Factory.StartNew(() =>
            {
                System.Threading.Thread.Sleep(30000);
                CheckVersionUpdate();

            });//连接服务端的cgi web服务
        }

        /// <summary>
        /// Shape of the notice payload inside a server Result. id is compared with the last id
        /// stored locally, and content is the object name that is downloaded from the notice
        /// bucket.
        /// </summary>
        private struct MsgContent
        {
            /// <summary>
            /// 下载地址
            /// </summary>
            public string content;
            /// <summary>
            /// 版本号
            /// </summary>
            public int id;
        }

        #region  窗口事件处理

        #region MainWindow的Closing
        /// <summary>
        /// Shutdown runs in this order: view-model closing, client messaging and JPEG capture stop,
        /// device service stop, SDK cleanup, plan thread stop, then profile and IR parameter
        /// saving. The finally block kills the current process even when one of these steps throws.
        /// When DataContext is not a MainViewModel, the handler returns before the try, so the
        /// window closes without the kill.
        /// </summary>
        void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            MainViewModel dataContext = this.DataContext as MainViewModel;
            if (dataContext == null) { return; }
            try
            {
                dataContext.Closing();
                dataContext.DeviceVM.ServerAccessor.ClientMessageClose();
                dataContext.DeviceVM.ServerAccessor.StopClientJpegCap();
                dataContext.DeviceVM.StopService();
                CamSearchHelper.CAMSEAR_Cleanup();
                NetClientAccessor.NetClientCleanup();
                //停止计划任务线程
                dataContext.ConfigureManage.StopPlanThread();
                dataContext.SaveProfile();
                dataContext.SaveIrParamFile();

                // The window is hidden and taken off the taskbar before the process is killed.
                this.Visibility = Visibility.Collapsed;
                ShowInTaskbar = false;
            }
            finally
            {
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
        }

        #endregion

        #region MainWindow的Loaded
        /// <summary>
        /// Checks disk space and loads the profile before starting the network client SDK and the
        /// camera search SDK. If either start-up fails, a message is shown and the window is
        /// closed, and the Closing handler then ends the process.
        /// </summary>
        void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            MainViewModel dataContext = this.DataContext as MainViewModel;
            if (dataContext == null) { return; }
            dataContext.DiskSpaceCheck();
            dataContext.LoadProfile();

            if (!NetClientAccessor.NetClientStartup())
            {
                StringWindow.Show("Could not start SDK", null);
                this.Close();
            }
            if (!CamSearchHelper.CAMSEAR_Startup())
            {
                StringWindow.Show("Could not start up cam SDK", null);
                this.Close();
            }
        }
        #endregion

        #region MainWindow的ContentRendered
        /// <summary>
        /// The device service starts only after the first render, so the window is already on
        /// screen while it connects. The current language is then passed to OnLanguageChangedEvent.
        /// </summary>
        void MainWindow_ContentRendered(object sender, EventArgs e)
        {
            MainViewModel dataContext = this.DataContext as MainViewModel;
            if (dataContext == null) { return; }
            dataContext.DeviceVM.StartService();
            OnLanguageChangedEvent(AppConfig.Language);
        }
        #endregion

        #region MainWindow的PreviewKeyDown
        /// <summary>
        /// Preview handling lets these shortcuts run before the focused control sees the key. They
        /// are skipped while a text field or popup has set IsTextBoxEditing, and when
        /// VideoPlayerType is neither 0 nor 1. Keys not listed in the switch pass through
        /// untouched.
        /// </summary>
        void MainWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            #region 主界面处理键盘事件
            MainViewModel dataContext = this.DataContext as MainViewModel;
            if (dataContext == null) { return; }
            if (GlobalStaticModel.IsTextBoxEditing) { return; }
            if (dataContext.DeviceVM.VideoPlayerType != 0 && dataContext.DeviceVM.VideoPlayerType != 1) { return; }
            switch (e.Key)
            {
                case Key.Space:
                    {
                        // Cycles the fusion pattern through 0, 1, 2. For example, 2 becomes 3 and
                        // then wraps to 0.
                        int index = dataContext.IrParamModel.ImagePattern;
                        index++;
                        if (index > 2) index = 0;
                        dataContext.IrParamModel.ImagePattern = index;
                        e.Handled = true;
                    }
                    return;
                case Key.P:
                    {
                        // Palette cycles through the same three values, 0 to 2, wrapping in the
                        // same way.
                        int index = dataContext.IrParamModel.Palette;
                        index++;
                        if (index > 2) index = 0;
                        dataContext.IrParamModel.Palette = index;
                        e.Handled = true;
                    }
                    return;
                case Key.C:
                    // Reuses the button handler with null arguments. The key is not marked
                    // handled, so it still reaches other handlers.
                    capture_Click(null, null);
                    return;
                case Key.M:
                    // Flips the leakage flag and applies the new state straight away through
                    // LeakageSwitchFunc.
                    dataContext.IsLeakage = !dataContext.IsLeakage;
                    dataContext.LeakageSwitchFunc(dataContext.IsLeakage);
                    e.Handled = true;
                    return;
                case Key.R:
                    record_Click(null, null);
                    return;
                // The modifier test needs Control alone; Ctrl+Shift+Up goes to the fusion branch.
                // With Control, the wide-range lower limit rises by 1, unless automatic wide
                // temperature is on. In that case the method returns without marking the key
                // handled.
                case Key.Up:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.Control)
                    {
                        if (dataContext.IrParamModel.WideTempAuto) { return; }
                        SetWideTempLowerOffset(true);
                        e.Handled = true;
                    }
                    else
                    {
                        // Without Control, Up nudges the Y fusion offset up. A missing command is
                        // skipped, but the key is still marked handled.
                        if (dataContext.IncreaseYFusionOffsetCommand != null)
                            dataContext.IncreaseYFusionOffsetCommand.Execute(null);
                        e.Handled = true;
                    }
                    return;
                // Mirror of the Up case: Ctrl+Down lowers the wide-range lower limit, and plain
                // Down lowers the Y fusion offset.
                case Key.Down:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.Control)
                    {
                        if (dataContext.IrParamModel.WideTempAuto) { return; }
                        SetWideTempLowerOffset(false);
                        e.Handled = true;
                    }
                    else
                    {
                        if (dataContext.ReduceYFusionOffsetCommand != null)
                            dataContext.ReduceYFusionOffsetCommand.Execute(null);
                        e.Handled = true;
                    }
                    return;
                // Ctrl+Left lowers the strength value by 10, clamped by SetStrengthValueOffset.
                // Plain Left moves the X fusion offset left.
                case Key.Left:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.Control)
                    {
                        SetStrengthValueOffset(false);
                        e.Handled = true;
                    }
                    else
                    {
                        if (dataContext.ReduceXFusionOffsetCommand != null)
                            dataContext.ReduceXFusionOffsetCommand.Execute(null);
                        e.Handled = true;
                    }
                    return;
                // Ctrl+Right raises the strength value by 10, and plain Right moves the X fusion
                // offset right.
                case Key.Right:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.Control)
                    {
                        SetStrengthValueOffset(true);
                        e.Handled = true;
                    }
                    else
                    {
                        if (dataContext.IncreaseXFusionOffsetCommand != null)
                            dataContext.IncreaseXFusionOffsetCommand.Execute(null);
                        e.Handled = true;
                    }
                    return;
            }
            #endregion 主界面处理键盘事件
        }
        #endregion

        #region MainWindow的PreviewKeyUp
        /// <summary>
        /// Runs on key up, not key down, and checks only whether a TextBoxBase has keyboard focus;
        /// IsTextBoxEditing is not consulted here. Subscribers to WASDShortcutKeyToken get the raw
        /// key.
        /// </summary>
        void MainWindow_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // W/A/S/D 微移选中的测温区域(选中区域时其余快捷键不响应)
            if ((e.Key == Key.W || e.Key == Key.A || e.Key == Key.S || e.Key == Key.D) && !(Keyboard.FocusedElement is System.Windows.Controls.Primitives.TextBoxBase))
            {
                Messenger.Default.Send<Key>(e.Key, Token.WASDShortcutKeyToken);
            }
        }
        #endregion

        #region MainWindow的鼠标按下
        /// <summary>
        /// Forwards every mouse press on the window to Messenger subscribers of
        /// MainWindowMouseDownEvent.
        /// </summary>
        void MainWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Messenger.Default.Send<MouseButtonEventArgs>(e, NotificationMsg.MainWindowMouseDownEvent);
        }
        #endregion

        #region MainWindow的鼠标移动
        /// <summary>
        /// Forwards every mouse move on the window to Messenger subscribers of
        /// MainWindowMouseMoveEvent.
        /// </summary>
        void MainWindow_MouseMove(object sender, MouseEventArgs e)
        {
            Messenger.Default.Send<MouseEventArgs>(e, NotificationMsg.MainWindowMouseMoveEvent);
        }
        #endregion
        #endregion

        #region PatternRadioBox的PatternIndexChanged 更新融合变化

        /// <summary>
        /// Any change in the pattern selector pushes the current ImagePattern and its fusion effect
        /// to the device.
        /// </summary>
        private void patternBox_PatternIndexChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            UpdateImagePattern();
        }

        #endregion

        #region 标题栏和标题栏右侧关闭最大化最小化的事件处理
        /// <summary>
        /// Handles title-bar dragging. When the drag starts while the window fills the work area,
        /// the window first shrinks to rcnormal so that the cursor keeps the same relative spot
        /// inside it. The max button icon is refreshed on every move, dragging or not.
        /// </summary>
        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            #region 标题栏处理拖动或最大化
            //判断鼠标是否同时按中
            if (e.LeftButton == MouseButtonState.Pressed && _mousedragflg)
            {
                #region 修复拖动后无法触发ResizeWindow事件
                if (_needMoveCheck)
                {
                    // Until the pointer has moved past the system minimum drag distance on either
                    // axis, the move is ignored. After that the check is switched off for the rest
                    // of this press.
                    Point cur = e.GetPosition(leftRootGrid);
                    var xlength = System.Math.Abs(cur.X - _mouseDownPoint.X);
                    var ylength = System.Math.Abs(cur.Y - _mouseDownPoint.Y);
                    if (xlength < SystemParameters.MinimumHorizontalDragDistance &&
                        ylength < SystemParameters.MinimumVerticalDragDistance) { return; }
                    _needMoveCheck = false;
                }
                #endregion

                // Worked example of the placement below: screen working area 1920 wide, rcnormal
                // 1366 wide, cursor at x=960. Left becomes 960 - 960 * 0.711, about 277, so the
                // cursor lands near the middle of the smaller window, as it was in the large one.
                if (_windowState == 1)
                {
                    Point mpos = e.GetPosition(this);
                    _windowState = 0;
                    // Uses the screen that WindowLocateHelper returns for this window, so on
                    // several monitors the maths uses that screen's working area.
                    var eventScreen = WindowLocateHelper.WindowLocateScreen(this);
                    System.Drawing.Rectangle screenRc = eventScreen.WorkingArea;
                    //计算出this的实际坐标
                    this.Left = screenRc.Left + mpos.X - mpos.X * (rcnormal.Width / screenRc.Width);
                    this.Top = screenRc.Top + mpos.Y - mpos.Y * (rcnormal.Height / screenRc.Height);
                    this.Width = rcnormal.Width;
                    this.Height = rcnormal.Height;
                }
                // DragMove runs only inside the pressed-button branch, because it requires the
                // left button to be down. It returns once the button is released.
                this.DragMove();
            }
            if (_windowState == 0)
            {
                UpdateContentSource(this.maxButton, WinFullImage);
            }
            else
            {
                UpdateContentSource(this.maxButton, WinBackImage);
            }

            #endregion

        }

        /// <summary>
        /// Presses whose source has a Canvas named _canvas or a Grid named mediaRootGrid as parent
        /// are left to those areas and do not start a window drag. A double click toggles the
        /// window size instead of starting a drag.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Canvas UIControlCanvas = PCB_Client.Helpers.UIControlHeler.GetParent<Canvas>(e.OriginalSource as DependencyObject, "_canvas"); if (UIControlCanvas != null) { return; }
            Grid UIControlGrid = PCB_Client.Helpers.UIControlHeler.GetParent<Grid>(e.OriginalSource as DependencyObject, "mediaRootGrid"); if (UIControlGrid != null) { return; }
            if (e.ClickCount == 2)
            {
                _mousedragflg = false;
                maxButton_Click(null, null);
                return;
            }
            //记录鼠标在标题栏按下时的坐标
            _mouseDownPoint = e.GetPosition(leftRootGrid);
            // Capturing the mouse keeps move and up events coming to leftRootGrid even when the
            // pointer leaves it during a fast drag.
            _mousedragflg = true;
            leftRootGrid.CaptureMouse();
        }

        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Ends the drag: it releases capture, clears the drag flag, re-arms the drag threshold
            // and zeroes the press point.
            leftRootGrid.ReleaseMouseCapture();
            _mousedragflg = false;
            _needMoveCheck = true;
            _mouseDownPoint = new Point();
        }


        #region 窗口标题栏按钮事件处理
        /// <summary>
        /// 关闭
        /// </summary>
        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            // Digital zoom is told to close first. Close then runs the Closing handler, which ends
            // the process; Environment.Exit follows in case that handler returned early.
            Messenger.Default.Send<bool>(false, NotificationMsg.OpenOrCloseDigitalZoomEvent);
            this.Close();
            Environment.Exit(0);
        }
        /// <summary>
        /// 最大化
        /// </summary>
        private void maxButton_Click(object sender, RoutedEventArgs e)
        {
            // From state 0, the current bounds are saved to rcnormal and the window fills the
            // working area of the screen it is on, giving state 1. From state 1, the saved bounds
            // are restored, giving state 0. The icon is switched to match each time.
            if (_windowState == 0)
            {
                _windowState = 1;
                rcnormal = new Rect(Left, Top, Width, Height);

                var eventScreen = WindowLocateHelper.WindowLocateScreen(this);
                System.Drawing.Rectangle screenRc = eventScreen.WorkingArea;

                Left = screenRc.Left;
                Top = screenRc.Top;
                Width = screenRc.Width;
                Height = screenRc.Height;
                UpdateContentSource(this.maxButton, WinBackImage);
            }
            else
            {
                _windowState = 0;
                Left = rcnormal.Left;
                Top = rcnormal.Top;
                Width = rcnormal.Width;
                Height = rcnormal.Height;
                UpdateContentSource(this.maxButton, WinFullImage);
            }
        }
        /// <summary>
        /// 最小化
        /// </summary>
        private void mniButton_Click(object sender, RoutedEventArgs e)
        {
            // Uses WPF's own WindowState, which is separate from _windowState, so the saved sizes
            // are not touched.
            this.WindowState = WindowState.Minimized;
        }

        #endregion
        #endregion 标题栏


        /// <summary>
        /// Swaps the image only when the button's content is an Image; any other content, or a null
        /// button, is left as is.
        /// </summary>
        void UpdateContentSource(Button btn, ImageSource source)
        {
            if (btn != null)
            {
                Image img = btn.Content as Image;
                if (img != null)
                {
                    img.Source = source;
                }
            }
        }


        #region 窗口大小改变
        /// <summary>
        /// If the window grows beyond the work area, for example through a system maximize, it is
        /// snapped back to the work area at 0,0 and state 1. Content is scaled on each axis
        /// separately. A 2560x1400 window gives ScaleX 1.333 and ScaleY about 1.296, while a window
        /// at most 1920 wide is not scaled. Heights above 800 get the large right-hand buttons.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.ActualHeight > SystemParameters.WorkArea.Height || this.ActualWidth > SystemParameters.WorkArea.Width)
            {
                _windowState = 1;
                Left = 0;
                Top = 0;
                System.Windows.Rect screenRc = SystemParameters.WorkArea;
                Width = screenRc.Width;
                Height = screenRc.Height;
            }

            if (this.Width > baseWidth)
            {
                RootTransformScale.ScaleX = this.Width / baseWidth;
                RootTransformScale.ScaleY = this.Height / baseHeight;
            }
            else
            {
                RootTransformScale.ScaleX = 1;
                RootTransformScale.ScaleY = 1;
            }
            ResizeRightButton(this.Height > 800 ? true : false);
        }
        #endregion

        #region 用户服务窗口的处理

        /// <summary>
        /// Toggles the service popup and sets the editing flag to match, so shortcuts stay off
        /// while it is open. The other popups are closed, so only one is shown at a time.
        /// </summary>
        private void serviceBtn_Click(object sender, RoutedEventArgs e)
        {
            if (servicePopup.IsOpen)
            {
                servicePopup.IsOpen = false;
                GlobalStaticModel.IsTextBoxEditing = false;
            }
            else
            {
                servicePopup.IsOpen = true;
                GlobalStaticModel.IsTextBoxEditing = true;
            }
            settingPopup.IsOpen = false;
            loginPopup.IsOpen = false;
            registerPopup.IsOpen = false;
            backpassPopup.IsOpen = false;
        }

        #region serviceView的closeServiceButton按钮关闭
        /// <summary>
        /// Closing the service popup gives the keyboard shortcuts back.
        /// </summary>
        private void closeServiceButton_Click(object sender, RoutedEventArgs e)
        {
            servicePopup.IsOpen = false;
            GlobalStaticModel.IsTextBoxEditing = false;
        }
        #endregion

        #endregion 客户服务窗口

        #region 目录选择窗口的处理

        #region 目录选择窗口的按钮处理
        /// <summary>
        /// Same toggle pattern as the service popup, for the settings popup.
        /// </summary>
        private void settingBtn_Click(object sender, RoutedEventArgs e)
        {
            if (settingPopup.IsOpen)
            {
                settingPopup.IsOpen = false;
                GlobalStaticModel.IsTextBoxEditing = false;
            }
            else
            {
                settingPopup.IsOpen = true;
                GlobalStaticModel.IsTextBoxEditing = true;
            }
            servicePopup.IsOpen = false;
            loginPopup.IsOpen = false;
            registerPopup.IsOpen = false;
            backpassPopup.IsOpen = false;
        }
        #endregion

        #region 目录选择窗口的关闭窗口
        private void closeSettingButton_Click(object sender, RoutedEventArgs e)
        {
            settingPopup.IsOpen = false;
            GlobalStaticModel.IsTextBoxEditing = false;
        }
        #endregion

        #endregion

        #region 登录窗口的处理
        #region 登录窗口按钮的处理
        /// <summary>
        /// 登录
        /// </summary>
        private void loginStk_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MainViewModel dataContext = this.DataContext as MainViewModel;
            if (dataContext == null) { return; }
            settingPopup.IsOpen = false;
            servicePopup.IsOpen = false;
            registerPopup.IsOpen = false;
            backpassPopup.IsOpen = false;
            if (loginPopup.IsOpen)
            {
                loginPopup.IsOpen = false;
                GlobalStaticModel.IsTextBoxEditing = false;
                return;
            }
            if (!dataContext.IsUserLogin)
            {
                loginPopup.IsOpen = true;
            }
            else
            {
                settingPopup.IsOpen = true;
                configureView.PersonLoad();
            }
            GlobalStaticModel.IsTextBoxEditing = true;

        }
        #endregion
        #region 登录视图窗口的按钮处理
        /// <summary>
        /// Closing the login popup clears the editing flag, so shortcuts work again.
        /// </summary>
        private void closeLoginButton_Click(object sender, RoutedEventArgs e)
        {
            loginPopup.IsOpen = false;
            GlobalStaticModel.IsTextBoxEditing = false;
        }
        /// <summary>
        /// Switches from login to register. The editing flag stays set because a popup with text
        /// input is still open.
        /// </summary>
        private void loginView_OnRegister(object sender, EventArgs e)
        {
            registerPopup.IsOpen = true;
            loginPopup.IsOpen = false;
            GlobalStaticModel.IsTextBoxEditing = true;
        }
        private void loginView_OnBackpass(object sender, EventArgs e)
        {
            backpassPopup.IsOpen = true;
            loginPopup.IsOpen = false;
            GlobalStaticModel.IsTextBoxEditing = true;
        }
        /// <summary>
        /// After a successful login, the phone and password kept by the WebClientModel singleton
        /// are copied into the view model's UserInfo. The popup is then closed.
        /// </summary>
        private void loginView_OnLogin(object sender, EventArgs e)
        {
            MainViewModel dataContext = this.DataContext as MainViewModel;
            if (dataContext == null) { return; }

            dataContext.IsUserLogin = true;
            dataContext.UserInfo.Phone = PCB_Client.Models.Singleton<PCB_Client.WebService.WebClientModel>.Instance().userPhone;
            dataContext.UserInfo.Password = PCB_Client.Models.Singleton<PCB_Client.WebService.WebClientModel>.Instance().userPass;

            loginPopup.IsOpen = false;
            GlobalStaticModel.IsTextBoxEditing = false;
        }
        #endregion
        #endregion

        #region 注册窗口的处理
        #region 注册窗口按钮的处理
        /// <summary>
        /// Closing the register popup goes back to login instead of closing everything, so the
        /// editing flag stays set.
        /// </summary>
        private void closeRegisterButton_Click(object sender, RoutedEventArgs e)
        {
            registerPopup.IsOpen = false;
            loginPopup.IsOpen = true;
            GlobalStaticModel.IsTextBoxEditing = true;
        }
        #endregion

        #region 注册窗口的views按钮的处理
        /// <summary>
        /// Both register outcomes return to the login popup.
        /// </summary>
        private void registerView_OnGotoLogin(object sender, EventArgs e)
        {
            registerPopup.IsOpen = false;
            loginPopup.IsOpen = true;
            GlobalStaticModel.IsTextBoxEditing = true;
        }
        private void registerView_OnRegister(object sender, EventArgs e)
        {
            registerPopup.IsOpen = false;
            loginPopup.IsOpen = true;
            GlobalStaticModel.IsTextBoxEditing = true;
        }
        #endregion
        #endregion

        #region 找回密码窗口的处理
        #region 找回密码窗口的按钮处理
        /// <summary>
        /// Leaving the password recovery popup reopens login, so the user can sign in with the
        /// recovered password.
        /// </summary>
        private void closeBackpassButton_Click(object sender, RoutedEventArgs e)
        {
            backpassPopup.IsOpen = false;
            loginPopup.IsOpen = true;
            GlobalStaticModel.IsTextBoxEditing = true;
        }
        #endregion
        #region 找回密码窗口的views按钮的处理
        private void backpassView_OnBackpass(object sender, EventArgs e)
        {
            backpassPopup.IsOpen = false;
            loginPopup.IsOpen = true;
            GlobalStaticModel.IsTextBoxEditing = true;
        }
        #endregion
        #endregion

        #region 通知窗口的处理
        #region 通知窗口的按钮处理
        /// <summary>
        /// Closes the notice popup that htmlDownloadProgressCallback opened.
        /// </summary>
        private void closeNotifyViewButton_Click(object sender, RoutedEventArgs e)
        {
            notifyPopup.IsOpen = false;
        }
        #endregion
        #endregion
        #region 按钮事件
        /// <summary>
        /// 截图
        /// </summary>
        private void capture_Click(object sender, RoutedEventArgs e)
        {
            // Repeated presses or C keys are ignored while a capture is in progress.
            if (isCaptureing)
            {
                return;
            }
            MainViewModel dataContext = this.DataContext as MainViewModel;
            if (dataContext == null) { return; }
            // Without a device connection, a failure toast is shown for 2000 ms and the button is
            // reset.
            if (!dataContext.DeviceVM.ConnectState)
            {
                result.SetVisible(false, App.GetDynamicString("CaptureFailedStr"), 2000);
                capture.IsChecked = false;
                return;
            }
            capture.IsChecked = true;
            isCaptureing = true;
            // The file and disk work runs on a pool thread under capatureLock. UI changes inside
            // it go through DispatcherHelper.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                lock (capatureLock)
                {
                    // The target directory is created when it does not exist.
                    string directoryPath = dataContext.ConfigureManage.GetDirectoryPath();
                    DirectoryInfo di = new DirectoryInfo(directoryPath);
                    if (!di.Exists)
                    {
                        di.Create();
                    }
                    // The name is "Pic_" plus a two-digit year, month and day, an underscore, then
                    // hour, minute and second. Two captures in the same second would get the same
                    // path.
                    string tempPicPath = Path.Combine(directoryPath, string.Format("Pic_{0:yyMMdd_HHmmss}.JPG", DateTime.Now));
                    bool captured = false;
                    // The free space of the directory's drive root is multiplied by 1024 before
                    // the comparison. The capture runs only when GetSpace() is strictly less than
                    // that value.
                    double freespace = PCB_Client.Helpers.DiskHelper.GetHardDiskFreeSpace(System.IO.Path.GetPathRoot(directoryPath)) * 1024;
                    if (dataContext.ConfigureManage.GetSpace() < freespace)
                    {
                        // The callback reports an empty or whitespace path as a failure. On
                        // success it refreshes the local file list. It also clears isCaptureing,
                        // so the next capture is allowed once the device has finished.
                        captured = dataContext.DeviceVM.CaptureIrPicture(tempPicPath, true, (filepath) =>
                        {
                            bool b = true;
                            string txt = App.GetDynamicString("CaptureSuccessStr");
                            if (string.IsNullOrWhiteSpace(filepath))
                            {
                                b = false;
                                txt = App.GetDynamicString("CaptureFailedStr");
                            }
                            //截图结束
                            GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
                            {
                                capture.IsChecked = false;
                            });
                            result.SetVisible(b, txt, 2000);
                            if (b)
                            {
                                dataContext.RefreshLocalFolder();
                            }
                            isCaptureing = false;
                        });
                    }
                    else
                    {
                        // When space is short, the message is shown on the UI thread and no
                        // capture is attempted.
                        GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            StringWindow.Show(App.GetDynamicString("SavingGtRemaingStr"), null);
                        });
                    }

                    // Covers both a capture that did not start and the low-space path. Without
                    // this reset the button would stay checked and every later capture would be
                    // ignored.
                    if (!captured)
                    {
                        GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            capture.IsChecked = false;
                        });
                        isCaptureing = false;
                    }
                }
            });
        }

        #region 录制
        /// <summary>
        /// 录制
        /// </summary>
        private void record_Click(object sender, RoutedEventArgs e)
        {
            MainViewModel dataContext = this.DataContext as MainViewModel;
            if (dataContext == null) { return; }
            try
            {
                // Stopping needs more than 3 seconds of recording. With RecordSeconds at 3, a
                // warning is shown and recording goes on.
                if (dataContext.IsRecording)
                {
                    if (dataContext.RecordSeconds <= 3)
                    {
                        result.SetVisible(false, App.GetDynamicString("RecordingTimeLimitMsgStr"), 2000);
                        return;
                    }
                    // The flag and the button are cleared before the stop call. The callback then
                    // only reports success and refreshes the file list.
                    dataContext.IsRecording = false;
                    record.IsChecked = false;
                    dataContext.Recording(false, "", (obj, exp) =>
                    {
                        if (obj is bool)
                        {
                            bool b = (bool)obj;
                            if (b)
                            {
                                result.SetVisible(true, App.GetDynamicString("RecordSuccessStr"), 2000);
                                dataContext.RefreshLocalFolder();
                            }
                        }
                    });
                }
                else
                {
                    // Starting needs a connected device, enough disk space and an existing
                    // directory; unlike capture, the directory is not created here. Any failed
                    // check unchecks the button.
                    if (!dataContext.DeviceVM.ConnectState)
                    {
                        result.SetVisible(false, App.GetDynamicString("RecordFailedStr"), 2000);
                        record.IsChecked = false;
                        return;
                    }
                    string filepath = dataContext.ConfigureManage.GetDirectoryPath();

                    // This comparison is the reverse of the capture check. Recording is refused
                    // only when GetSpace() is greater than the free space times 1024, so equal
                    // values are allowed.
                    if (dataContext.ConfigureManage.GetSpace() > PCB_Client.Helpers.DiskHelper.GetHardDiskFreeSpace(System.IO.Path.GetPathRoot(filepath)) * 1024)
                    {
                        PCB_Client.ChildWindow.StringWindow.Show(App.GetDynamicString("SavingGtRemaingStr"), null);
                        record.IsChecked = false;
                        return;
                    }

                    if (!Directory.Exists(filepath)) { record.IsChecked = false; return; }
                    dataContext.IsRecording = true;
                    record.IsChecked = true;

                    // The start callback shows success and returns when obj is true. Any other
                    // result unchecks the button and shows a failure toast.
                    dataContext.Recording(true, filepath, (obj, exp) =>
                    {
                        if (obj is bool)
                        {
                            bool b = (bool)obj;
                            if (b)
                            {
                                result.SetVisible(true, App.GetDynamicString("RecordSuccessStr"), 2000);
                                return;
                            }
                        }
                        record.IsChecked = false;
                        result.SetVisible(false, App.GetDynamicString("RecordFailedStr"), 2000);
                    });
                }
            }
            catch (Exception exc)
            {
                // On an exception the recording flag and the button are reset, so the UI does not
                // keep showing a recording that is not running.
                dataContext.IsRecording = false;
                record.IsChecked = false;
                LogHelper.WriteLog("MainWindow.xaml.cs-MainWindow_PreviewKeyDown:", exc);
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// 更新融合模式
        /// </summary>
        private void UpdateImagePattern()
        {
            // Before sending the pattern, IsAdjustWideTemp is set so the device side may adjust
            // the wide temperature again. The pattern falls back to 0 when IrParamModel is null.
            // The contour effect is used only when it is enabled and the pattern is 2; every other
            // case uses the hot effect. The analysis view then refreshes its image.
            MainViewModel dataContext = this.DataContext as MainViewModel;
            if (dataContext == null) { return; }
            if (dataContext.DeviceVM != null)
            {
                dataContext.DeviceVM.IsAdjustWideTemp = true;
                dataContext.DeviceVM.ServerAccessor.SetFusionPattern(dataContext.IrParamModel?.ImagePattern ?? default(int));
                if (AppConfig.EnableContourFusionEffect)
                {
                    if (dataContext.IrParamModel?.ImagePattern == 2)
                    {
                        dataContext.DeviceVM.ServerAccessor.SetFusionEffect(FusionEffect.FUSION_EFFECT_CONTOUR);
                    }
                    else
                    {
                        dataContext.DeviceVM.ServerAccessor.SetFusionEffect(FusionEffect.FUSION_EFFECT_HOT);
                    }
                }
                else
                {
                    dataContext.DeviceVM.ServerAccessor.SetFusionEffect(FusionEffect.FUSION_EFFECT_HOT);
                }
            }
            if (dataContext.AnalysisVM != null)
            {
                dataContext.AnalysisVM.ImageSourceUpdated();
            }
        }

        #region 主界面右侧拨动按钮
        #region 热点门限Textblock失去焦点的时候判断是否合法
        /// <summary>
        /// Validates the alarm threshold in the configured display unit, then stores it in
        /// centigrade. Limits are 0 and 400 centigrade converted to that unit. str and temp are
        /// passed by reference, and only when CheckTextValid returns true is temp converted back
        /// and stored.
        /// </summary>
        private void _Value_LostFocus(object sender, RoutedEventArgs e)
        {
            GlobalStaticModel.IsTextBoxEditing = false;

            MainViewModel dataContext = this.DataContext as MainViewModel;
            if (dataContext == null)
            {
                return;
            }
            string str = alarmText.Text;
            double temp = UnitHelper.ConvertValue(dataContext.AlarmTemperature, TemperatureUnit.centigrade, AppConfig.TemperatureUnit);
            double unit_max = UnitHelper.ConvertValue(400, TemperatureUnit.centigrade, AppConfig.TemperatureUnit);
            double unit_min = UnitHelper.ConvertValue(0, TemperatureUnit.centigrade, AppConfig.TemperatureUnit);
            if (TxtStringHelper.CheckTextValid(ref str, ref temp, 1, unit_min, unit_max, false, false))
            {
                dataContext.AlarmTemperature = UnitHelper.ConvertValue(temp, AppConfig.TemperatureUnit, TemperatureUnit.centigrade);
            }

            //触发ui回调 update textblock
            Task.Factory.StartNew(() =>
            {
                System.Threading.Thread.Sleep(5);
                dataContext.UpdateAlarmTemperatureDisplay();
            });

        }
        #endregion 热点门限Textblock失去焦点的时候判断是否合法

        #region 热点门限GotFocus的时候设置
        private void _Value_GotFocus(object sender, RoutedEventArgs e)
        {
            GlobalStaticModel.IsTextBoxEditing = true;
        }
        #endregion

        #region 热点门限KeyDown的时候设置
        /// <summary>
        /// Return moves focus away, which runs _Value_LostFocus. The key then still reaches the
        /// filter below and is swallowed. While text is selected every key passes, so a selection
        /// can be replaced. At five characters without a selection, every further key is swallowed.
        /// </summary>
        private void _Value_KeyDown(object sender, KeyEventArgs e)
        {
            if (!(this.DataContext is MainViewModel)) { return; }
            if (e.Key == Key.Return)
            {
                (sender as TextBox).MoveFocus(new TraversalRequest(FocusNavigationDirection.Up));
            }
            //过滤代码
            if (alarmText.SelectionLength > 0) { return; }
            if (alarmText.Text.Length >= 5)
            {
                e.Handled = true;
                return;
            }//超过4位报错
            // Numpad digits, the period and minus keys pass with any modifiers. Top-row digits,
            // Decimal and Subtract pass unless Shift alone is held. Everything else, including
            // Space, is blocked.
            if (e.Key == Key.Space) { e.Handled = true; return; }//空格失效
            if ((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || e.Key == Key.OemPeriod || e.Key == Key.OemMinus)
            {
                e.Handled = false; return;
            }
            else if ((e.Key >= Key.D0 && e.Key <= Key.D9) || e.Key == Key.Decimal || e.Key == Key.Subtract)
            {
                if (e.KeyboardDevice.Modifiers != ModifierKeys.Shift)
                { e.Handled = false; return; }
            }
            e.Handled = true;
        }
        #endregion

        #region 对比按钮的选中和反选的时候的处理
        /// <summary>
        /// Switches to the two-pane layout and selects item 1. If a file was opened earlier and the
        /// analysis view has no image or video loaded, that file is loaded again.
        /// </summary>
        private void contrast_Checked(object sender, RoutedEventArgs e)
        {
            MainViewModel dataContext = this.DataContext as MainViewModel;
            if (dataContext == null) { return; }
            dacView.UpdateGridLayout(1);
            dataContext.DoubleItemsCheckIndex = 1;
            if (CurrentFVM != null)
            {
                if (CurrentFVM.FileTp == FileViewModel.FileType.jpg)
                {
                    if (!dataContext.AnalysisVM.IsLoadPic)
                    {
                        dataContext.AnalysisVM.ExeLoadImage(CurrentFVM.Path);
                    }
                }
                else if (CurrentFVM.FileTp == FileViewModel.FileType.mp4)
                {
                    if (!dataContext.AnalysisVM.IsLoadVideo)
                    {
                        dataContext.AnalysisVM.ExeLoadVideo(CurrentFVM.Path);
                    }
                }
            }
            dataContext.IsContrast = true;
        }
        /// <summary>
        /// Goes back to the single-pane layout and clears contrast on both view models. The current
        /// leakage state is then applied again.
        /// </summary>
        private void contrast_Unchecked(object sender, RoutedEventArgs e)
        {
            MainViewModel dataContext = this.DataContext as MainViewModel;
            if (dataContext == null) { return; }
            dacView.UpdateGridLayout(0);
            dataContext.DoubleItemsCheckIndex = 0;
            dataContext.IsContrast = false;
            dataContext.DeviceVM.IsContrast = false;
            dataContext.LeakageSwitchFunc(dataContext.IsLeakage);
        }
        #endregion


        /// <summary>
        /// Turns the live view and the rotate icon by 180 degrees; unchecking sets both back.
        /// </summary>
        private void rotate_Checked(object sender, RoutedEventArgs e)
        {
            dacView.realTimePhotoView.RotateImage(true);
            imgRotate.Angle = 180;
        }

        private void rotate_Unchecked(object sender, RoutedEventArgs e)
        {
            dacView.realTimePhotoView.RotateImage(false);
            imgRotate.Angle = 0;
        }
        #endregion

        /// <summary>
        /// 窗口获得焦点时置顶
        /// </summary>
        private void PopPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Any press inside a popup brings the main window to the front and gives it focus.
            this.Activate();
            this.Focus();
        }


        #region 打开文件处理

        void DacView_Loaded(object sender, RoutedEventArgs e)
        {

        }

        #region 消息回调
        private void OnGetMac(string obj)
        {
            // Only the first GETMAC message starts the background version query.
            if (isFirstTime)
            {
                isFirstTime = false;
                versionPushBackgroundWorker.RunWorkerAsync(null);   //版本更新
            }
        }

        #region 检测是否有升级信息

        /// <summary>
        /// Reads the last shown notice id from a local file and stops when it returns -1. Otherwise
        /// it fetches the current notice from the configured URL, blocking on .Result. Only a reply
        /// with code 200 and a larger id goes further. Any exception is logged with its message
        /// only.
        /// </summary>
        private void CheckVersionUpdate()
        {
            try
            {
                int lastNoticeId = NotifyJsonHelper.GetNotifyIdFromFile();
                if (lastNoticeId == -1)
                {
                    return;
                }
                using (HttpClient client = new HttpClient())
                {
                    var verres = client.GetAsync(PCB_Client.Properties.Settings.Default.PCB_Client_CommonService_GetNotify);
                    if (verres != null)
                    {
                        string json = verres.Result.Content.ReadAsStringAsync().Result;
                        Result res = JsonConvert.DeserializeObject<Result>(json);
                        if (res.code == 200)
                        {
                            MsgContent notice = JsonConvert.DeserializeObject<MsgContent>(res.data.ToString());
                            // The new id is stored before downloading, so the same notice is not
                            // fetched again on the next start even if the download fails.
                            if (notice.id > lastNoticeId)
                            {
                                NotifyJsonHelper.SetJfileByObj(notice.id);
                                // The notice object named by content is saved as 1.html in the
                                // temp folder. htmlDownloadProgressCallback shows it when the
                                // download completes.
                                string spath = System.IO.Path.GetTempPath();
                                WebService.ret_data_listFiles_listitem item = new WebService.ret_data_listFiles_listitem();
                                item.fileBucket = "notify-bucket";
                                item.fileName = notice.content;
                                // These lines overwrite the access key pair on the shared
                                // WebClientModel, which replaces any credentials
                                // GetTokenFinishCallBack stored earlier for later downloads.
                                Models.Singleton<WebService.WebClientModel>.Instance().accessKeyId = "YOUR_OSS_ACCESS_KEY_ID";
                                Models.Singleton<WebService.WebClientModel>.Instance().accessKeySecret = "YOUR_OSS_ACCESS_KEY_SECRET";
                                EventHandler<StreamTransferProgressArgs> progressCallback = new EventHandler<StreamTransferProgressArgs>(htmlDownloadProgressCallback); //设置文件下载回调
                                PCB_Client.Models.Singleton<PCB_Client.WebService.WebClientModel>.Instance().DownloadFile(item, spath, "1.html", progressCallback);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("CheckVersionUpdate:" + ex.Message);
            }
        }

        /// <summary>
        /// 设置通知窗口的是否显示回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void htmlDownloadProgressCallback(object sender, StreamTransferProgressArgs e)
        {
            // Acts only when PercentDone is exactly 100. At that point it opens the notice popup
            // on the UI thread and points its browser at the downloaded temp file. Exceptions are
            // swallowed, so a failed notice leaves no trace.
            double progressPercentage;
            try
            {
                long totalRead = e.TotalBytes;
                long totalReceived = e.TransferredBytes;
                progressPercentage = e.PercentDone;
                string tradStr = string.Format("{0:F0}", totalReceived / 1024.0);
                string totlStr = string.Format("{0:F0}", totalRead / 1024.0);

                System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    if (progressPercentage == 100)
                    {
                        notifyPopup.Visibility = Visibility.Visible;
                        Uri uri = new Uri(System.IO.Path.GetTempPath() + "1.html");
                        notifyView.Web.Navigate(uri);
                        notifyPopup.IsOpen = true;
                    }
                }));
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #endregion

        #region 录制回调
        /// <summary>
        /// A timeout means the recording stopped at its time limit; this is still shown as a
        /// success. The button is unchecked for every result. The file list is refreshed unless the
        /// result is an error.
        /// </summary>
        private void OnRecordOver(RecordResult res)
        {
            if (res == RecordResult.timeout)
            {
                result.SetVisible(true, App.GetDynamicString("RecordSuccessLmt30Str"), 2000);
            }
            record.IsChecked = false;
            if (res == RecordResult.error) { return; }
            MainViewModel dataContext = this.DataContext as MainViewModel;
            if (dataContext == null) { return; }
            dataContext.RefreshLocalFolder();
        }
        #endregion

        #region 语言改变回调
        private void OnLanguageChangedEvent(string tag)
        {
            if (!string.IsNullOrEmpty(tag) && !string.IsNullOrWhiteSpace(tag))
            {
            }
        }
        #endregion

        #region 光标改变事件
        private void OnUpdateText(bool obj)
        {
            MainViewModel dataContext = this.DataContext as MainViewModel;
            // 标题栏显示登录的用户；登录时消息先于手机号写入，所以稍后再读
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // A false message, or a missing view model, clears the name on the title bar.
                loginUserTxt.Text = obj && dataContext != null ? dataContext.UserInfo.Phone : "";
            }));
        }
        #endregion

        #region 文件列表
        /// <summary>
        /// A double click opens the selected media item through MediaVM. It does nothing if no
        /// FileViewModel is selected.
        /// </summary>
        private void mediaList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            MainViewModel dataContext = this.DataContext as MainViewModel;
            FileViewModel fvm = mediaList.SelectedItem as FileViewModel;
            if (dataContext == null || fvm == null) { return; }
            dataContext.MediaVM.FileDoubleClick(fvm);
        }

        /// <summary>
        /// Moves the media list up one folder.
        /// </summary>
        private void mediaBack_Click(object sender, RoutedEventArgs e)
        {
            MainViewModel dataContext = this.DataContext as MainViewModel;
            if (dataContext == null) { return; }
            dataContext.MediaVM.BackFolder();
        }

        /// <summary>
        /// Double-click is forwarded to the selected item itself; nothing happens when the
        /// selection is null or not a FileViewModel.
        /// </summary>
        private void fileList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            (fileList.SelectedItem as FileViewModel)?.DoubleClick();
        }

        /// <summary>
        /// Leaving the search box lets the keyboard shortcuts work again.
        /// </summary>
        private void searchBox_LostFocus(object sender, RoutedEventArgs e)
        {
            GlobalStaticModel.IsTextBoxEditing = false;
        }
        #endregion

        #region 语言选择
        private void lng_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 只响应用户的选择；启动时绑定设置的初始值不切换语言
            MainViewModel dataContext = this.DataContext as MainViewModel;
            // The selected item's Tag is passed to SetLanguage. It is null when the item is not a
            // ComboBoxItem.
            if (dataContext == null || e.RemovedItems.Count == 0) { return; }
            dataContext.SetLanguage.Execute((lng.SelectedItem as ComboBoxItem)?.Tag);
        }
        #endregion

        #region 文件列表回调
        /// <summary>
        /// For every opened file, contrast is turned on and CurrentFVM is set. Only jpg and mp4
        /// files switch to the two-pane layout and load into the analysis view; other types only
        /// set the current file.
        /// </summary>
        private void OnFileDoubleClick(FileViewModel fvm)
        {
            MainViewModel dataContext = this.DataContext as MainViewModel;
            if (dataContext == null) { return; }
            dataContext.IsContrast = true;
            CurrentFVM = fvm;
            if (fvm.FileTp == FileViewModel.FileType.jpg)
            {
                dacView.UpdateGridLayout(1);
                dataContext.AnalysisVM.ExeLoadImage(fvm.Path);
                dataContext.DoubleItemsCheckIndex = 1;
            }
            else if (fvm.FileTp == FileViewModel.FileType.mp4)
            {
                dacView.UpdateGridLayout(1);
                dataContext.AnalysisVM.ExeLoadVideo(fvm.Path);
                dataContext.DoubleItemsCheckIndex = 1;
            }
        }
        #endregion

        #region 删除进程
        /// <summary>
        /// Kills the first running process whose name matches the literal. If the executable
        /// carries that name, this can be the current process.
        /// </summary>
        private void Kill()
        {
            Process[] procces = Process.GetProcesses();
            Process[] targetPro = procces.Where(p => p.ProcessName.Equals("ShortCam II")).ToArray();
            Process target = targetPro.FirstOrDefault();
            if (target != null)
            {
                target.Kill();
            }
        }
        #endregion

        #region 获取网络是否正常
        /// <summary>
        /// Runs once on the background thread started in the constructor. When online, it calls
        /// UserAutoLogin on the UI thread through the Locator resource's Main view model. Errors
        /// are logged.
        /// </summary>
        private void CheckNetState()
        {
            try
            {
                if (NetHelper.IsOnLine())
                {
                    GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        ((ViewModelLocator)System.Windows.Application.Current.Resources["Locator"]).Main.UserAutoLogin();
                    });
                }
            }
            catch (Exception exc)
            {
                PCB_Client.LogHelper.WriteLog("MainWindow.xaml.cs-CheckNetState:", exc);
            }
        }
        #endregion
        #endregion 文件列表事件
        /// <summary>
        /// Moves the wide-range lower limit by 1 and clamps it. Raising stops one degree below
        /// WideUpperTemp: with upper 30 and lower 29, the result stays 29. Lowering stops at
        /// MinTempRange. The new value is pushed through ExecuteWideTempValueChangedCommand.
        /// </summary>
        private void SetWideTempLowerOffset(bool upOrDown)
        {
            MainViewModel vm = this.DataContext as MainViewModel;
            if (vm?.IrParamModel == null) { return; }
            int step = 1;
            double value = vm.IrParamModel.WideLowerTemp;
            if (upOrDown)
            {
                value += step;
                if (value > (vm.IrParamModel.WideUpperTemp - 1))
                {
                    value = (vm.IrParamModel.WideUpperTemp - 1);
                }
            }
            else
            {
                value -= step;
                if (value < (vm.IrParamModel.MinTempRange))
                {
                    value = (vm.IrParamModel.MinTempRange);
                }
            }
            vm.IrParamModel.WideLowerTemp = value;
            // 与温度条手柄一样：手动设的下限不再被自动宽温改掉
            vm.DeviceVM.IsAdjustWideTemp = false;
            vm.ExecuteWideTempValueChangedCommand();
        }
        /// <summary>
        /// Moves the strength by 10 within StrengthMinimum and StrengthMaximum. For example, 95
        /// with a maximum of 100 becomes 105 and is clamped to 100. The value is stored in
        /// IrParamModel and sent to the device.
        /// </summary>
        private void SetStrengthValueOffset(bool upOrDown)
        {
            MainViewModel vm = this.DataContext as MainViewModel;
            if (vm?.IrParamModel == null) { return; }
            int step = 10;
            int value = vm.IrParamModel.StrengthValue;
            if (upOrDown)
            {
                value += step;
                if (value > vm.IrParamModel.StrengthMaximum)
                {
                    value = vm.IrParamModel.StrengthMaximum;
                }
            }
            else
            {
                value -= step;
                if (value < vm.IrParamModel.StrengthMinimum)
                {
                    value = vm.IrParamModel.StrengthMinimum;
                }
            }
            vm.IrParamModel.StrengthValue = value;
            vm.DeviceVM.ServerAccessor.SetMsxStrength(value);
        }

        /// <summary>
        /// 通过线程后台通知升级的工作类
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VersionPushBackgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Runs on the worker thread: a synchronous web-service call with the VersionLine app
            // setting. If the reply is null or not "200", e.Result stays null and the completion
            // handler does nothing.
            ret r = Singleton<JsonHelper>.Instance().GetRetByJstring(WebServiceModel.businessws.getLastVision(System.Configuration.ConfigurationManager.AppSettings["VersionLine"]));
            if (r != null && r.code == "200")
            {
                versions = Singleton<JsonHelper>.Instance().GetObjectByJstring<ret_data_getLastestVersion>(r.data);
                // 1 means a softVision entry came back; 0 means the reply carried none.
                e.Result = versions?.softVision != null ? 1 : 0;
            }
        }

        private void VersionPushBackgroundWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            string verinfo;
            // An update is offered only when the server's visionCode is greater than the local
            // VersionCode setting; failed parses count as 0. For example, local 12 and server 13
            // give a prompt, while 13 and 13 do not.
            if (e.Error == null && e.Result != null && (int)e.Result == 1)//检查到服务器上有更新
            {
                int lowver = 0;
                int.TryParse(System.Configuration.ConfigurationManager.AppSettings["VersionCode"], out lowver); //获取当前版本
                int curver = 0;
                int.TryParse(versions.softVision.visionCode.ToString(), out curver); //获取服务器版本
                if (curver > lowver) //服务器有新版本
                {
                    verinfo = App.GetDynamicString("NewVersionToUpdateStr");
                    // Marks the upgrade in the configuration manager and asks the user. On
                    // acceptance it records the base directory as the download target and asks for
                    // a token. The download itself starts in GetTokenFinishCallBack.
                    GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        MainViewModel dataContext = this.DataContext as MainViewModel;
                        if (dataContext == null) { return; }
                        dataContext.ConfigureManage.SetUpgrade(true, null);
                        bool? isUpdate = PCB_Client.ChildWindow.StringWindow.Show(verinfo, this);
                        if (isUpdate == true)
                        {
                            dpath = System.AppDomain.CurrentDomain.BaseDirectory; //获取当前程序运行的路径
                            try
                            {
                                PCB_Client.BusinessService.getUploadTokenCompletedEventHandler tokenCallback = new PCB_Client.BusinessService.getUploadTokenCompletedEventHandler(GetTokenFinishCallBack); //设置文件下载回调
                                PCB_Client.Models.Singleton<PCB_Client.WebService.WebClientModel>.Instance().GetToken(tokenCallback);
                            }
                            catch (Exception exc)
                            {
                                PCB_Client.LogHelper.WriteLog("MainWindow.xaml.cs-backgroundWorker_RunWorkerCompleted:", exc);
                            }
                        }
                    });
                }
            }
        }

        /// <summary>
        /// 获取到下载版本文件的令牌
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GetTokenFinishCallBack(object sender, PCB_Client.BusinessService.getUploadTokenCompletedEventArgs e)
        {
            // Stores the bucket, endpoint and temporary credentials from the token reply on the
            // shared WebClientModel, which the download that follows uses.
            try
            {
                PCB_Client.WebService.ret retWeb = PCB_Client.Models.Singleton<PCB_Client.WebService.JsonHelper>.Instance().GetRetByJstring(e.Result);
                if (retWeb.code == "200")
                {
                    PCB_Client.WebService.ret_data_getFileToken tokenWeb = PCB_Client.Models.Singleton<PCB_Client.WebService.JsonHelper>.Instance().GetObjectByJstring<PCB_Client.WebService.ret_data_getFileToken>(retWeb.data);
                    PCB_Client.Models.Singleton<PCB_Client.WebService.WebClientModel>.Instance().fileBucket = tokenWeb.bucket;
                    PCB_Client.Models.Singleton<PCB_Client.WebService.WebClientModel>.Instance().endPoint = tokenWeb.endpoint;
                    PCB_Client.Models.Singleton<PCB_Client.WebService.WebClientModel>.Instance().accessKeyId = tokenWeb.authInfo.accessKeyId;
                    PCB_Client.Models.Singleton<PCB_Client.WebService.WebClientModel>.Instance().accessKeySecret = tokenWeb.authInfo.accessKeySecret;
                    PCB_Client.Models.Singleton<PCB_Client.WebService.WebClientModel>.Instance().expiration = tokenWeb.authInfo.expiration;
                    PCB_Client.Models.Singleton<PCB_Client.WebService.WebClientModel>.Instance().securityToken = tokenWeb.authInfo.securityToken;
                }
                else
                {
                    // Without fresh credentials the download cannot succeed.
                    LogHelper.WriteLog("MainWindow.xaml.cs-tokenBack: token refused, code " + retWeb.code);
                    return;
                }
                PCB_Client.WebService.ret_data_listFiles_listitem item = new PCB_Client.WebService.ret_data_listFiles_listitem();
                item.fileBucket = versions.softVision.fileBucket;
                item.fileName = versions.softVision.filePath;
                // The saved file name is the last path segment, split at '@' and joined with '_',
                // with .zip added. For example, "dir/setup@abc" becomes "setup_abc.zip". A segment
                // without '@' throws; that exception is caught and logged, so no download starts.
                string[] pathParts = versions.softVision.filePath.Split('/');
                string fileName = pathParts[pathParts.Length - 1];
                string[] nameParts = fileName.Split('@');
                fileName = nameParts[0] + "_" + nameParts[1]+".zip";
                // A name with characters that are not allowed in file names throws. The throw is
                // caught below, so nothing is downloaded.
                if (fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                {
                    throw new InvalidDataException("Invalid update file name: " + fileName);
                }
                // appPath is recorded before the download, so the progress callback can find the
                // finished zip.
                appPath = dpath + "\\" + fileName;
                System.EventHandler<Aliyun.OSS.StreamTransferProgressArgs> progressCallback = new System.EventHandler<Aliyun.OSS.StreamTransferProgressArgs>(DownloadFileProgressCallback); //设置文件下载回调
                PCB_Client.Models.Singleton<PCB_Client.WebService.WebClientModel>.Instance().DownloadFile(item, dpath, fileName, progressCallback);
            }
            catch (Exception exc)
            {
                LogHelper.WriteLog("MainWindow.xaml.cs-tokenBack:", exc);
            }
        }

        /// <summary>
        /// 从服务器下载文件的文件进度回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DownloadFileProgressCallback(object sender, Aliyun.OSS.StreamTransferProgressArgs e)
        {
            // Each progress event shows transferred and total size in KB and the percent on the
            // loading overlay. For example, 512000 of 1024000 bytes reads 500/1000 at 50 percent.
            // At 100 percent the overlay is hidden and the user is asked whether to install.
            try
            {
                long totalRead = e.TotalBytes;
                long totalReceived = e.TransferredBytes;
                double progressPercentage = e.PercentDone;
                string tradStr = string.Format("{0:F0}", totalReceived / 1024.0);
                string totlStr = string.Format("{0:F0}", totalRead / 1024.0);
                System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    string str = App.GetDynamicString("DownloadingStr") + tradStr + "/" + totlStr + "[" + progressPercentage.ToString() + "%]";
                    this.loading.SetVisible(true, str);
                    if (progressPercentage == 100)
                    {
                        this.loading.SetVisible(false, "");
                        bool? result = PCB_Client.ChildWindow.StringWindow.Show(App.GetDynamicString("DownloadSuccessStr"), this);
                        if (result == true)
                        {
                            try
                            {
                                // The updater gets the current culture and the quoted zip path,
                                // and the application exits so the updater can replace its files.
                                // Nothing is started when appPath is blank or the file is missing.
                                if (!string.IsNullOrWhiteSpace(appPath))
                                {
                                    if (System.IO.File.Exists(appPath))
                                    {
                                        var process = new System.Diagnostics.Process();
                                        process.StartInfo.FileName = "PCB_Updater.exe";
                                        process.StartInfo.Arguments = string.Format("{0} \"{1}\"", App.Culture, appPath);
                                        process.Start();
                                        System.Windows.Application.Current.MainWindow.Close();
                                        System.Environment.Exit(0);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                LogHelper.WriteLog("MainWindow.xaml.cs-DownloadFileProgressCallback:", ex);
                            }
                        }
                    }
                }));
            }
            catch (Exception exp)
            {
                // Errors while reading progress hide the overlay and are logged on the UI thread.
                System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    this.loading.SetVisible(false, "");
                    LogHelper.WriteLog("MainWindow.xaml.cs-streamDownloadProgressCallback:", exp);
                    return;
                }));
            }
        }

        /// <summary>
        /// Switches the capture and record buttons between two layouts. Tall windows get 160-wide
        /// buttons stacked vertically, with the text in cell 0,0. Shorter ones get 75-wide buttons
        /// side by side, with the text in cell 1,1 and smaller icons. Tag is set to "0" or "1" for
        /// anything that reads which layout is in effect.
        /// </summary>
        private void ResizeRightButton(bool tobigger)
        {
            if (tobigger)
            {
                capture.Width = 160;
                capture.Margin = new Thickness(0, 15, 0, 0);
                capture.Tag = "0";
                record.Width = 160;
                record.Margin = new Thickness(0, 15, 0, 0);
                record.Tag = "0";
                resizePanel.Orientation = Orientation.Vertical;
                Grid.SetRow(capTxt, 0);
                Grid.SetColumn(capTxt, 0);
                capTxt.MinWidth = 64;
                capTxt.Margin = new Thickness(0);
                capImg.Width = 52;
                Grid.SetRow(recTxt, 0);
                Grid.SetColumn(recTxt, 0);
                recTxt.MinWidth = 64;
                recTxt.Margin = new Thickness(0);
                recImg.Width = 54;
            }
            else
            {
                capture.Width = 75;
                capture.Margin = new Thickness(0, 15, 5, 0);
                capture.Tag = "1";
                record.Width = 75;
                record.Margin = new Thickness(5, 15, 0, 0);
                record.Tag = "1";
                resizePanel.Orientation = Orientation.Horizontal;
                Grid.SetRow(capTxt, 1);
                Grid.SetColumn(capTxt, 1);
                capTxt.MinWidth = 0;
                capTxt.Margin = new Thickness(0, 5, 0, 0);
                capImg.Width = 35;
                Grid.SetRow(recTxt, 1);
                Grid.SetColumn(recTxt, 1);
                recTxt.MinWidth = 0;
                recTxt.Margin = new Thickness(0, 2, 0, 0);
                recImg.Width = 36;
            }
        }
    }
}
