/*
 * A Button with its own default style and an Image property that the template can show.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PCB.UI
{
    /// <summary>
    /// 图片按钮；未设置图片时显示关闭符号
    /// </summary>
    public class ImageButton : Button
    {
        /// <summary>
        /// Null by default; nothing in this class checks it, so how an unset image is drawn is left
        /// to the template.
        /// </summary>
        public static readonly DependencyProperty ImageProperty =
            DependencyProperty.Register("Image", typeof(ImageSource), typeof(ImageButton), new PropertyMetadata(null));

        static ImageButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageButton), new FrameworkPropertyMetadata(typeof(ImageButton)));
        }

        public ImageSource Image
        {
            get { return (ImageSource)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }
    }
}
