/*
 * A templated pointer that carries a Value and two settings for its label: whether the label shows
 * and how far down it is pushed. Callers switch between label layouts with the four methods, which
 * only set TextVisibility and TextOffset, so the template decides what each setting looks like.
 */
using System.Windows;
using System.Windows.Controls;

namespace PCB.UI
{
    /// <summary>
    /// 温度条上的最高/最低温指针，旁边显示 Value；两个指针靠近时其中一个收起或移开数值
    /// </summary>
    [TemplatePart(Name = "PART_Text", Type = typeof(FrameworkElement))]
    public class FloatPointer : Control
    {
        /// <summary>
        /// A plain double defaulting to 0, with no coercion or change callback, so any value is
        /// stored as given.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(FloatPointer), new PropertyMetadata(0.0));

        /// <summary>
        /// 数值的位置：0 在指针旁，移开时在指针下方
        /// </summary>
        public static readonly DependencyProperty TextOffsetProperty =
            DependencyProperty.Register("TextOffset", typeof(double), typeof(FloatPointer), new PropertyMetadata(0.0));

        /// <summary>
        /// Starts Visible; CloseText sets Hidden rather than Collapsed.
        /// </summary>
        public static readonly DependencyProperty TextVisibilityProperty =
            DependencyProperty.Register("TextVisibility", typeof(Visibility), typeof(FloatPointer), new PropertyMetadata(Visibility.Visible));

        static FloatPointer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FloatPointer), new FrameworkPropertyMetadata(typeof(FloatPointer)));
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double TextOffset
        {
            get { return (double)GetValue(TextOffsetProperty); }
            set { SetValue(TextOffsetProperty, value); }
        }

        public Visibility TextVisibility
        {
            get { return (Visibility)GetValue(TextVisibilityProperty); }
            set { SetValue(TextVisibilityProperty, value); }
        }

        public void OpenText()
        {
            TextVisibility = Visibility.Visible;
        }

        public void CloseText()
        {
            // Hidden keeps the label's layout space, so the pointer's size and position stay the
            // same when the label is shut.
            TextVisibility = Visibility.Hidden;
        }

        /// <summary>
        /// 数值回到指针旁
        /// </summary>
        public void OpenTextBackValue()
        {
            TextOffset = 0;
        }

        /// <summary>
        /// 数值移到指针下方，避开另一个指针
        /// </summary>
        public void CloseTextMoveValue()
        {
            // Uses the current rendered height as the offset, so a 16-pixel-tall pointer pushes
            // its label 16 down; before layout ActualHeight is 0 and the label does not move.
            TextOffset = ActualHeight;
        }
    }
}
