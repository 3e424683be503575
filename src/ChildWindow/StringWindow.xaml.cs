/*
 * A modal message dialog with an OK button; the static Show builds it on the UI thread, picks an
 * owner window and returns the result of ShowDialog.
 */
using System.Windows;

namespace PCB_Client.ChildWindow
{
    /// <summary>
    /// 提示/确认对话框：OK 返回 true，Cancel 或关闭返回 false
    /// </summary>
    public partial class StringWindow : Window
    {
        public StringWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window shown as a dialog closes it, and ShowDialog returns
            // true; closing it any other way returns false.
            DialogResult = true;
        }

        /// <summary>
        /// 显示对话框并等待关闭；可在任意线程调用，owner 为所在的窗口或控件，null 时为主窗口
        /// </summary>
        public static bool? Show(string message, FrameworkElement owner = null)
        {
            // A call from another thread is marshalled to the UI thread and blocks until the
            // dialog closes.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                return Application.Current.Dispatcher.Invoke(() => Show(message, owner));
            }

            var window = new StringWindow();
            window.messageText.Text = message;
            // A null owner means the main window; a Window is used as it is; any other element
            // maps to its hosting window, which can be null.
            Window ownerWindow = owner == null ? Application.Current.MainWindow : owner as Window ?? Window.GetWindow(owner);
            // WPF refuses an owner that has not been shown, so an unloaded or missing owner falls
            // back to centring the dialog on screen.
            if (ownerWindow != null && ownerWindow.IsLoaded)
            {
                window.Owner = ownerWindow;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            return window.ShowDialog();
        }
    }
}
