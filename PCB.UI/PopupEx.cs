/*
 * A Popup centred on its placement target that stays attached to its window. On first load it
 * finds the hosting window and listens for its move, resize and state changes. While the popup is
 * open, each of those changes nudges its offset so WPF places it again.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace PCB.UI
{
    /// <summary>
    /// 跟随所在窗口移动、缩放的弹出层，居中于其父元素
    /// </summary>
    public class PopupEx : Popup
    {
        /// <summary>
        /// The window whose events were hooked; once set it is kept, so later loads do not
        /// subscribe again.
        /// </summary>
        private Window window;

        public PopupEx()
        {
            Placement = PlacementMode.Center;
            AllowsTransparency = true;
            Loaded += PopupEx_Loaded;
        }

        private void PopupEx_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once for the same element, and this guard stops the window
            // handlers from stacking up.
            if (window != null)
            {
                return;
            }
            window = Window.GetWindow(this);
            // GetWindow returns null when the popup is not inside a Window; then nothing is
            // hooked, and the next Loaded tries again because the field is still null.
            if (window != null)
            {
                window.LocationChanged += Window_Changed;
                window.SizeChanged += Window_Changed;
                window.StateChanged += Window_Changed;
            }
        }

        private void Window_Changed(object sender, EventArgs e)
        {
            // A closed popup has nothing on screen to reposition.
            if (!IsOpen)
            {
                return;
            }
            // 偏移量变化会让弹出层按当前位置重新布置
            double offset = HorizontalOffset;
            // Setting the same value would not count as a change, so the offset goes to offset + 1
            // and straight back, leaving the net position the same but forcing a new placement.
            HorizontalOffset = offset + 1;
            HorizontalOffset = offset;
        }
    }
}
