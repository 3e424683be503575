/*
 * Keeps three radio buttons and an integer mode index in sync, and reports each selection as a
 * bubbling routed event. Index 0 is infrared, 1 is visible and 2 is half-infrared. A user click
 * runs a Checked handler, which writes the index and raises PatternIndexChanged. Writing the index
 * from outside runs OnIndexChanged, which checks the matching button, and that button's handler
 * then raises the event. The property callback fires only when the value changes, and Checked
 * fires only when a button becomes checked, so the two paths do not loop.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using GalaSoft.MvvmLight.Threading;

namespace PCB_Client
{
    /// <summary>
    /// PatternRadioBox.xaml 的交互逻辑
    /// </summary>
    public partial class PatternRadioBox : UserControl
    {
        /// <summary>
        /// The default is 0, and OnIndexChanged runs only on a real change, so the default alone
        /// checks no button from code.
        /// </summary>
        public static readonly DependencyProperty PatternCheckedIndexProperty = DependencyProperty.Register("PatternCheckedIndex", typeof(int), typeof(PatternRadioBox), new PropertyMetadata(0, OnIndexChanged));
        /// <summary>
        /// 红外视野的变化是 路由事件类型 Bubble,发起者为PatternRadioBox,事件名称为PatternIndexChanged
        /// </summary>
        public static readonly RoutedEvent PatternIndexChangedEvent = EventManager.RegisterRoutedEvent(
            "PatternIndexChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<object>), typeof(PatternRadioBox));

        public PatternRadioBox()
        {
            InitializeComponent();
            // The handlers are attached after InitializeComponent because the named buttons exist
            // only from then on.
            visible.Checked += Visible_Checked;
            infrared.Checked += Infrared_Checked;
            halfInfrared.Checked += HalfInfrared_Checked;
        }

        private void Infrared_Checked(object sender, RoutedEventArgs e)
        {
            // The old value is the previous mode. The event is raised even when the index was
            // already 0.
            int old = PatternCheckedIndex;
            PatternCheckedIndex = 0;
            OnPatternIndexChanged(old, 0);
        }



        private void Visible_Checked(object sender, RoutedEventArgs e)
        {
            int old = PatternCheckedIndex;
            // Example: clicking visible while the index is 0 sets it to 1. The callback re-checks
            // the button that is already checked, which raises no second Checked, and the event
            // carries (0, 1).
            PatternCheckedIndex = 1;
            OnPatternIndexChanged(old, 1);
            
        }

        private void HalfInfrared_Checked(object sender, RoutedEventArgs e)
        {
            // When the index is set from outside, this runs inside the callback after the new
            // value is stored. So old already equals 2, and the event carries (2, 2).
            int old = PatternCheckedIndex;
            PatternCheckedIndex = 2;
            OnPatternIndexChanged(old, 2);
        }

        /// <summary>
        /// 红外；可见光；半红外
        /// </summary>
        /// <param name="index"></param>
        public void UpdateCheckedByIndex(int index)
        {
            // Values other than 0, 1 or 2 leave every button as it is.
            if (index == 0)
            {
                infrared.IsChecked = true;
            }
            else if (index == 1)
            {
                visible.IsChecked = true;
            }
            else if (index == 2)
            {
                halfInfrared.IsChecked = true;
            }
        }

        //通过 CLR 属性包装器注册原则属性
        public int PatternCheckedIndex
        {
            get
            {
                return (int)GetValue(PatternCheckedIndexProperty);
            }
            set
            {
                SetValue(PatternCheckedIndexProperty, value);
            }
        }

        /// <summary>
        /// 下标变化的时候回调
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PatternRadioBox rb = d as PatternRadioBox;
            if (rb != null)
            {
                rb.UpdateCheckedByIndex((int)e.NewValue);

            }

        }
        public event RoutedPropertyChangedEventHandler<object> PatternIndexChanged
        {
            add
            {
                AddHandler(PatternIndexChangedEvent, value);
            }
            remove
            {
                RemoveHandler(PatternIndexChangedEvent, value);
            }
        }
        /// <summary>
        /// 模式切换
        /// </summary>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        public virtual void OnPatternIndexChanged(object oldValue, object newValue)
        {
            RoutedPropertyChangedEventArgs<object> args = new RoutedPropertyChangedEventArgs<object>(oldValue, newValue, PatternIndexChangedEvent);
            RaiseEvent(args);
        }
    }
}
