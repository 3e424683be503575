/*
 * Crops a bitmap after forcing the requested rectangle inside the image.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace PCB_Client.Helpers
{
    public static class ImageHelper
    {
        /// <summary>
        /// 裁剪图像；区域超出图像的部分被截掉
        /// </summary>
        public static BitmapSource CutImage(BitmapSource source, Int32Rect rect)
        {
            // The origin is clamped into the image and the size is cut to what remains, with a
            // minimum of 1. Example: a 640x480 image and rect (600,-10,100,50) give (600,0,40,50),
            // so CroppedBitmap never gets an out-of-bounds rectangle.
            int x = System.Math.Max(0, System.Math.Min(rect.X, source.PixelWidth - 1));
            int y = System.Math.Max(0, System.Math.Min(rect.Y, source.PixelHeight - 1));
            int width = System.Math.Max(1, System.Math.Min(rect.Width, source.PixelWidth - x));
            int height = System.Math.Max(1, System.Math.Min(rect.Height, source.PixelHeight - y));
            return new CroppedBitmap(source, new Int32Rect(x, y, width, height));
        }
    }
}
