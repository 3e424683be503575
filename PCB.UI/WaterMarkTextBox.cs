/*
 * A TextBox with its own default style and a WaterMark string that the template can show as a
 * hint.
 */
using System.Windows;
using System.Windows.Controls;

namespace PCB.UI
{
    /// <summary>
    /// 文本为空时显示提示文字(WaterMark)的文本框
    /// </summary>
    public class WaterMarkTextBox : TextBox
    {
        /// <summary>
        /// Defaults to an empty string rather than null, so template bindings always get a string
        /// even when no hint is set.
        /// </summary>
        public static readonly DependencyProperty WaterMarkProperty =
            DependencyProperty.Register("WaterMark", typeof(string), typeof(WaterMarkTextBox), new PropertyMetadata(string.Empty));

        static WaterMarkTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WaterMarkTextBox), new FrameworkPropertyMetadata(typeof(WaterMarkTextBox)));
        }

        public string WaterMark
        {
            get { return (string)GetValue(WaterMarkProperty); }
            set { SetValue(WaterMarkProperty, value); }
        }
    }
}
