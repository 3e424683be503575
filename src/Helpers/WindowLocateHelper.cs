/*
 * Finds the monitor that shows a WPF window, using its Win32 handle and the WinForms Screen API.
 */
using System.Windows;
using System.Windows.Interop;

namespace PCB_Client.Helpers
{
    public static class WindowLocateHelper
    {
        /// <summary>
        /// 窗口所在的显示器
        /// </summary>
        public static System.Windows.Forms.Screen WindowLocateScreen(Window window)
        {
            // The handle is IntPtr.Zero until the window's source has been created, so call this
            // after the window is shown.
            return System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(window).Handle);
        }
    }
}
