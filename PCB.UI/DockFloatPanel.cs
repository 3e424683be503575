/*
 * A ContentControl with its own default style and a bindable IsExpanded flag that the template can
 * use to show or fold the panel.
 */
using System.Windows;
using System.Windows.Controls;

namespace PCB.UI
{
    /// <summary>
    /// 停靠在左侧、可收起展开的面板
    /// </summary>
    public class DockFloatPanel : ContentControl
    {
        /// <summary>
        /// Defaults to true, so a new panel starts expanded until the flag is set or bound to
        /// false.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register("IsExpanded", typeof(bool), typeof(DockFloatPanel), new PropertyMetadata(true));

        static DockFloatPanel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DockFloatPanel), new FrameworkPropertyMetadata(typeof(DockFloatPanel)));
        }

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }
    }
}
