/*
 * Shows the live image and lets callers rotate it or zoom into a region. Two Messenger
 * subscriptions drive the view. A new image source replaces liveSource and the displayed image.
 * While zoom is active, each frame notification swaps the display for a crop of liveSource
 * computed from the zoom rectangle. liveSource always keeps the uncropped source, so crops never
 * compound and SetZoom can restore the full picture.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.Messaging;
using PCB_Client.Models;

namespace PCB_Client
{
    /// <summary>
    /// RealTimePhotoView.xaml 的交互逻辑：实时红外画面(画面像素坐标)，上面是测温区域和数字变倍的画布
    /// </summary>
    public partial class RealTimePhotoView : UserControl
    {
        private ImageSource liveSource;
        /// <summary>
        /// Null until SetZoom is first called; Item1 is the region and Item2 says whether zoom is
        /// active.
        /// </summary>
        private Tuple<Rect, bool> zoom;

        public RealTimePhotoView()
        {
            InitializeComponent();
            // 渲染表面建立或重建时，RealTimeThread 发来新的图像源
            Messenger.Default.Register<ImageSource>(this, NotificationMsg.UpdateRealTimeImageSourceToken, source =>
            {
                // Kept separately because the displayed source may be a crop.
                liveSource = source;
                liveImage.Source = source;
            });
            // 数字变倍时每帧裁出变倍区域
            Messenger.Default.Register<object>(this, NotificationMsg.CutImageSourceEvent, OnCutImageSource);
        }

        public bool IsRotated { get; private set; }

        /// <summary>
        /// 画面旋转180度或复原
        /// </summary>
        public void RotateImage(bool rotate)
        {
            IsRotated = rotate;
            liveRotate.Angle = rotate ? 180 : 0;
            // The area canvas is rotated with the image so its rectangles stay over the same
            // content.
            areaCanvas.RotateRects(rotate);
        }

        /// <summary>
        /// 数字变倍区域(画面像素坐标)；Item2 为 false 时复原
        /// </summary>
        public void SetZoom(Tuple<Rect, bool> zoomRect)
        {
            zoom = zoomRect;
            if (!zoomRect.Item2)
            {
                liveImage.Source = liveSource;
            }
        }

        private void OnCutImageSource(object frameSize)
        {
            var size = frameSize as FrameSize;
            var source = liveSource as BitmapSource;
            // Nothing happens if the payload is not a FrameSize, the source is not a bitmap, or
            // zoom is off.
            if (size == null || source == null || zoom == null || !zoom.Item2)
            {
                return;
            }
            // scale converts grid units to frame pixels, and the cast truncates. Example: frame
            // width 640 with imageGrid.Width 320 gives scale 2, so zoom rect (10,20,100,50) crops
            // (20,40,200,100). CutImage then clamps the result into the frame.
            double scale = size.Width / imageGrid.Width;
            liveImage.Source = Helpers.ImageHelper.CutImage(source, new Int32Rect((int)(zoom.Item1.X * scale), (int)(zoom.Item1.Y * scale),
                (int)(zoom.Item1.Width * scale), (int)(zoom.Item1.Height * scale)));
        }
    }
}
