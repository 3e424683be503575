/*
 * An overlay control that covers its view while work runs. SetVisible can be called from any
 * thread through the MvvmLight dispatcher helper.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Threading;

namespace PCB_Client
{
    /// <summary>
    /// LoadingView.xaml 的交互逻辑：等待时盖住所在视图的遮罩
    /// </summary>
    public partial class LoadingView : UserControl
    {
        public LoadingView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 显示或隐藏遮罩及其文字；可在任意线程调用
        /// </summary>
        public void SetVisible(bool visible, string text)
        {
            // Runs immediately on the UI thread, but from a worker thread it queues
            // asynchronously, so the change may not be visible when the call returns.
            // DispatcherHelper must already be initialized on the UI thread.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                loadingTextBlock.Text = text;
                // Collapsed removes the overlay from layout, not just from view.
                this.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            });
        }
    }
}
