/*
 * Drives the view's loading overlay and result popup from messenger messages: the constructor
 * registers for the progress-show, progress-close and "AddDeviceResult" tokens, and each handler
 * forwards the message's flag and text to the matching control.
 */
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using PCB_Client.Models;

namespace PCB_Client
{
    /// <summary>
    /// Interaction logic for AutoConfigureView.xaml
    /// </summary>
    public partial class AutoConfigureView : UserControl
    {
        public AutoConfigureView()
        {
            InitializeComponent();
            // The view itself is the recipient, so any sender using these tokens reaches this
            // instance.
            Messenger.Default.Register<ProgressBarInfo>(this, NotificationMsg.ProgressBarShow,
                OnProgressBarShow);
            Messenger.Default.Register<ProgressBarInfo>(this, NotificationMsg.ProgressBarClose,
                OnProgressBarClose);
            Messenger.Default.Register<MessengerInfo>(this, "AddDeviceResult",
                OnResult);
        }

        private void OnResult(MessengerInfo obj)
        {
            result.SetVisible(obj.Result, obj.Text, 2000);
        }
        private void OnProgressBarShow(ProgressBarInfo info)
        {
            loading.SetVisible(true, info.Txt);
        }
        private void OnProgressBarClose(ProgressBarInfo info)
        {
            loading.SetVisible(false, "");
        }
    }
}
