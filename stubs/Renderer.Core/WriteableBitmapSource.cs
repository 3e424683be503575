// Plain stand-in for the renderer library (Renderer.Core): the live view's frames are converted
// from I420 YUV to BGR and written into a WriteableBitmap, which is the ImageSource the view shows.
// The vendor's Direct3D path (D3DImageSource) is not rebuilt; nothing creates it.
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Renderer.Core
{
    public enum FrameFormat
    {
        YUV
    }

    /// <summary>
    /// Direct3D render source of the vendor's library; not rebuilt here.
    /// </summary>
    public class D3DImageSource
    {
    }

    public class WriteableBitmapSource : IDisposable
    {
        private WriteableBitmap bitmap;
        private byte[] bgr;
        private int width;
        private int height;

        public ImageSource ImageSource
        {
            get { return bitmap; }
        }

        /// <summary>
        /// Creates the surface for frames of the given size; call it on the UI thread.
        /// </summary>
        public bool SetupSurface(int width, int height, FrameFormat format)
        {
            if (width <= 0 || height <= 0)
            {
                return false;
            }
            this.width = width;
            this.height = height;
            bgr = new byte[width * height * 3];
            bitmap = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgr24, null);
            return true;
        }

        /// <summary>
        /// Draws one I420 frame (U and V at half width and height); any thread may call it.
        /// </summary>
        public void Render(byte[] y, byte[] u, byte[] v)
        {
            WriteableBitmap target = bitmap;
            if (target == null)
            {
                return;
            }
            for (int row = 0; row < height; row++)
            {
                for (int col = 0; col < width; col++)
                {
                    int c = y[row * width + col];
                    int d = u[(row / 2) * (width / 2) + col / 2] - 128;
                    int e = v[(row / 2) * (width / 2) + col / 2] - 128;
                    int i = (row * width + col) * 3;
                    bgr[i] = Clamp(c + ((454 * d) >> 8));
                    bgr[i + 1] = Clamp(c - ((88 * d + 183 * e) >> 8));
                    bgr[i + 2] = Clamp(c + ((359 * e) >> 8));
                }
            }
            target.Dispatcher.Invoke(() => target.WritePixels(new Int32Rect(0, 0, width, height), bgr, width * 3, 0));
        }

        private static byte Clamp(int value)
        {
            return (byte)(value < 0 ? 0 : value > 255 ? 255 : value);
        }

        public void Dispose()
        {
            bitmap = null;
        }
    }
}
