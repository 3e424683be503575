/*
 * Gets a file's shell thumbnail as a GDI+ Bitmap. It creates a shell item for the full path, asks
 * that item's IShellItemImageFactory for an HBITMAP, copies it into a Bitmap, and frees the native
 * handle and the COM object. Failures from the shell calls arrive as exceptions, because
 * SHCreateItemFromParsingName is imported with PreserveSig false and the interface method is
 * declared void, so failing HRESULTs are thrown.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace PCB_Client
{
    /// <summary>
    /// 取资源管理器为文件生成的缩略图(IShellItemImageFactory)
    /// </summary>
    public static class WindowsThumbnailProvider
    {
        /// <summary>
        /// Must equal the Guid on the interface below; it is passed as the riid so the shell hands
        /// back that interface.
        /// </summary>
        private static readonly Guid IShellItemImageFactoryGuid = new Guid("bcc18b79-ba16-442f-80c4-8a59c30c463b");

        [DllImport("shell32.dll", CharSet = CharSet.Unicode, PreserveSig = false)]
        private static extern void SHCreateItemFromParsingName(string path, IntPtr pbc, [MarshalAs(UnmanagedType.LPStruct)] Guid riid,
            [MarshalAs(UnmanagedType.Interface)] out IShellItemImageFactory factory);

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        [ComImport]
        [Guid("bcc18b79-ba16-442f-80c4-8a59c30c463b")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IShellItemImageFactory
        {
            /// <summary>
            /// Only this method is declared, so it occupies the first vtable slot after IUnknown,
            /// which is where the shell interface places GetImage.
            /// </summary>
            void GetImage(NativeSize size, ThumbnailOptions flags, out IntPtr phbm);
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct NativeSize
        {
            public int Width;
            public int Height;
        }

        /// <summary>
        /// 文件的缩略图，不超过 width x height；没有缩略图时按 options 取图标
        /// </summary>
        public static Bitmap GetThumbnail(string fileName, int width, int height, ThumbnailOptions options)
        {
            SHCreateItemFromParsingName(System.IO.Path.GetFullPath(fileName), IntPtr.Zero, IShellItemImageFactoryGuid, out IShellItemImageFactory factory);
            try
            {
                factory.GetImage(new NativeSize { Width = width, Height = height }, options, out IntPtr hBitmap);
                try
                {
                    // FromHbitmap makes a managed copy, which is why the native handle can be
                    // deleted in the finally block below.
                    return Image.FromHbitmap(hBitmap);
                }
                finally
                {
                    DeleteObject(hBitmap);
                }
            }
            finally
            {
                // Runs even when GetImage or the copy throws, so the COM reference is not left
                // behind.
                Marshal.ReleaseComObject(factory);
            }
        }
    }
}
