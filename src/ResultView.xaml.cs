/*
 * Shows a short-lived result banner: SetVisible makes the view visible with an OK or error image
 * and the given text, waits on a background task, then collapses the view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Threading;
using System.Windows.Media.Animation;
using System.Windows.Interop;

namespace PCB_Client
{
    /// <summary>
    /// ResultView.xaml 的交互逻辑
    /// </summary>
    public partial class ResultView : UserControl
    {
        /// <summary>
        /// Both images are loaded once per instance from the application's packed resources and
        /// reused by every call.
        /// </summary>
        BitmapImage OKImage = new BitmapImage(new Uri("pack://application:,,,/ShortCam II;component/Image/ButtonImage/ok.png"));
        BitmapImage ErrImage = new BitmapImage(new Uri("pack://application:,,,/ShortCam II;component/Image/ButtonImage/err.png"));
        public ResultView()
        {
            InitializeComponent();
        }

        public void SetVisible(bool result, string Text, int milliseconds = 2000)
        {
            // The wait runs on a pool thread so the UI thread stays free. UI changes are posted
            // back through DispatcherHelper, which must have been initialized.
            Task.Factory.StartNew(() =>
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    this.Visibility = Visibility.Visible;
                    if (result)
                    {
                        resultImage.Source = OKImage;
                    }
                    else
                    {
                        resultImage.Source = ErrImage;
                    }
                    resultTextBlock.Text = Text;
                });
                System.Threading.Thread.Sleep(milliseconds);
                // Each call hides the view after its own delay. With overlapping calls, an earlier
                // call's hide can collapse a later message before that message's own delay ends.
                DispatcherHelper.CheckBeginInvokeOnUI(() => this.Visibility = Visibility.Collapsed);
            });

        }

    }
}
