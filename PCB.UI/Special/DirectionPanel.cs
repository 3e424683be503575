/*
 * A templated control that holds four commands, one per direction, as dependency properties, so
 * that buttons in the template can bind to them and a view model can supply the actions. The class
 * itself never executes them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PCB.UI.Special
{
    /// <summary>
    /// 上下左右四个方向按钮，点击时执行对应方向的命令
    /// </summary>
    public class DirectionPanel : Control
    {
        /// <summary>
        /// Registered without metadata, so each command defaults to null and has no change
        /// callback.
        /// </summary>
        public static readonly DependencyProperty UpCommandProperty =
            DependencyProperty.Register("UpCommand", typeof(ICommand), typeof(DirectionPanel));
        public static readonly DependencyProperty DownCommandProperty =
            DependencyProperty.Register("DownCommand", typeof(ICommand), typeof(DirectionPanel));
        public static readonly DependencyProperty LeftCommandProperty =
            DependencyProperty.Register("LeftCommand", typeof(ICommand), typeof(DirectionPanel));
        public static readonly DependencyProperty RightCommandProperty =
            DependencyProperty.Register("RightCommand", typeof(ICommand), typeof(DirectionPanel));

        static DirectionPanel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DirectionPanel), new FrameworkPropertyMetadata(typeof(DirectionPanel)));
        }

        /// <summary>
        /// Wrapper over UpCommandProperty. XAML bindings go to the dependency property directly, so
        /// logic added to these accessors would be skipped by them.
        /// </summary>
        public ICommand UpCommand
        {
            get { return (ICommand)GetValue(UpCommandProperty); }
            set { SetValue(UpCommandProperty, value); }
        }

        public ICommand DownCommand
        {
            get { return (ICommand)GetValue(DownCommandProperty); }
            set { SetValue(DownCommandProperty, value); }
        }

        public ICommand LeftCommand
        {
            get { return (ICommand)GetValue(LeftCommandProperty); }
            set { SetValue(LeftCommandProperty, value); }
        }

        public ICommand RightCommand
        {
            get { return (ICommand)GetValue(RightCommandProperty); }
            set { SetValue(RightCommandProperty, value); }
        }
    }
}
