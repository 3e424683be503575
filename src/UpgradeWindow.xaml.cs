/*
 * Dialog that either shows a message (first constructor) or runs a firmware upgrade (second) and
 * reports the outcome in Result. In firmware mode, Loaded subscribes to the UpgradeResult message,
 * asks for a device restart, and starts the native upload. A zero handle closes the window at once
 * with Result false. When UpgradeResult arrives, the window closes on its dispatcher with Result
 * true. Closed unsubscribes the window from the messenger and stops any upload that was started.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;

namespace PCB_Client
{
    /// <summary>
    /// UpgradeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UpgradeWindow : Window
    {
        /// <summary>
        /// 获取或设置结果  true:升级成功 false：升级失败
        /// </summary>
        public bool Result { get; set; }

        /// <summary>
        /// 获取或设置此升级窗体的类型，用于区别是认证码升级还是固件升级
        /// </summary>
        public int Type { get; set; }

        private string _serverip = string.Empty; //升级服务器的ip地址

        /// <summary>
        /// Default only; the firmware constructor overwrites it with the given port.
        /// </summary>
        private ushort _port = 3000;             //端口号

        private string _filename = string.Empty; //文件名
        /// <summary>
        /// 用于认证码升级构造函数
        /// </summary>
        /// <param name="txt"></param>
        /// <param name="ui"></param>
        public UpgradeWindow(string txt, UIElement ui = null)
        {
            InitializeComponent();
            this.label.Content = txt;
            if (ui != null)
            {
                // Message mode places the window exactly over the given element, matching its
                // top-left corner and its size.
                Point pt = ui.PointToScreen(new Point(0, 0));
                this.Left = pt.X;
                this.Top = pt.Y;
                this.Width = ui.RenderSize.Width;
                this.Height = ui.RenderSize.Height;
            }
            else
            {
                this.Owner = Application.Current.MainWindow;
                this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
        }


        /// <summary>
        /// 用于固件升级的构造函数
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        /// <param name="filename"></param>
        /// <param name="ui"></param>
        public UpgradeWindow(string ip, ushort port, string filename, UIElement ui = null)
        {
            InitializeComponent();
            _serverip = ip;
            _port = port;
            _filename = filename;
            Loaded += FirmwareUpgrade_Loaded;
            Closed += FirmwareUpgrade_Closed;
            if (ui != null)
            {
                // Firmware mode uses the element's centre as the window's top-left corner. For a
                // 200x100 element at screen (0,0), the window is 200x100 at (100,50).
                Point pt = ui.PointToScreen(new Point(ui.RenderSize.Width / 2, ui.RenderSize.Height / 2));
                this.Left = pt.X;
                this.Top = pt.Y;
                this.Width = ui.RenderSize.Width;
                this.Height = ui.RenderSize.Height;
            }
            else
            {
                this.Owner = Application.Current.MainWindow;
                this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
        }

        private IntPtr _upgradeHandle = IntPtr.Zero;

        /// <summary>
        /// 固件升级：把文件发给设备，设备随后重启；重启后重新连上时(UpgradeResult)升级成功
        /// </summary>
        private void FirmwareUpgrade_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribes before the restart and upload start, so an early UpgradeResult is not
            // missed. BeginInvoke runs Result and Close on the window's dispatcher.
            Messenger.Default.Register<RealTimeViewModel>(this, NotificationMsg.UpgradeResult, vm => Dispatcher.BeginInvoke(new Action(() =>
            {
                Result = true;
                Close();
            })));
            Messenger.Default.Send<object>(null, NotificationMsg.RestartDevice);
            _upgradeHandle = NetClientSdkDll.VSNET_ClientUpdateStart(_serverip, "888888", "888888", _filename, IntPtr.Zero, _port, "video server");
            // A zero handle means the upload did not start, so the window reports failure and
            // closes immediately.
            if (_upgradeHandle == IntPtr.Zero)
            {
                Result = false;
                Close();
            }
        }

        /// <summary>
        /// Unregister drops every subscription this window holds, so a later UpgradeResult cannot
        /// reach a closed window. The upload is stopped whenever a handle exists, including after
        /// success.
        /// </summary>
        private void FirmwareUpgrade_Closed(object sender, EventArgs e)
        {
            Messenger.Default.Unregister(this);
            if (_upgradeHandle != IntPtr.Zero)
            {
                NetClientSdkDll.VSNET_ClientUpdateStop(_upgradeHandle);
            }
        }
    }
}
