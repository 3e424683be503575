using System.Windows.Controls;
using System.Windows.Media;
using GalaSoft.MvvmLight.Messaging;

namespace PCB_Client
{
    /// <summary>
    /// RealTimePhotoView.xaml 的交互逻辑：实时红外画面
    /// </summary>
    public partial class RealTimePhotoView : UserControl
    {
        public RealTimePhotoView()
        {
            InitializeComponent();
            // 渲染表面建立或重建时，RealTimeThread 发来新的图像源
            Messenger.Default.Register<ImageSource>(this, NotificationMsg.UpdateRealTimeImageSourceToken, source => liveImage.Source = source);
        }

        /// <summary>
        /// 画面旋转180度或复原
        /// </summary>
        public void RotateImage(bool rotate)
        {
            liveRotate.Angle = rotate ? 180 : 0;
        }
    }
}
