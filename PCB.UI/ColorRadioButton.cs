/*
 * A round palette choice button: a RadioButton whose default style is keyed to its own type, plus
 * a helper that gives the centre of its circle.
 */
using System.Windows;
using System.Windows.Controls;

namespace PCB.UI
{
    /// <summary>
    /// 圆形的色板选择按钮，以 Background 填充
    /// </summary>
    public class ColorRadioButton : RadioButton
    {
        static ColorRadioButton()
        {
            // Keys the default style to this type, so WPF looks for the template in the assembly's
            // theme dictionary instead of using the plain RadioButton look.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorRadioButton), new FrameworkPropertyMetadata(typeof(ColorRadioButton)));
        }

        /// <summary>
        /// 圆心在控件内的坐标
        /// </summary>
        public Point GetCircleCenterPoint()
        {
            // Half the rendered size on each axis, so a 40 by 30 button gives (20, 15); before the
            // first layout pass both sizes are 0 and the result is (0, 0).
            return new Point(ActualWidth / 2, ActualHeight / 2);
        }
    }
}
