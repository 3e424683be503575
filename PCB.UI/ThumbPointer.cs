/*
 * A Thumb with its own default style; dragging and its DragDelta events come from the Thumb base
 * class.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace PCB.UI
{
    /// <summary>
    /// 温度条上可拖动的温宽上/下限手柄
    /// </summary>
    public class ThumbPointer : Thumb
    {
        static ThumbPointer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ThumbPointer), new FrameworkPropertyMetadata(typeof(ThumbPointer)));
        }
    }
}
