/*
 * Sends a help message (phone number and text) from a WPF user control to a web service, but only
 * for a logged-in user. The click handler checks login state, shows a loading indicator, attaches
 * the completion handler and starts the asynchronous call. When the call completes, the handler
 * hides the loader, reads the JSON result code and shows a success or failure message. It then
 * detaches itself.
 */
using GalaSoft.MvvmLight;
using PCB_Client.Models;
using PCB_Client.Properties;
using PCB_Client.UserService;
using PCB_Client.WebService;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace PCB_Client
{
    /// <summary>
    /// OneKeyhelp.xaml 的交互逻辑
    /// </summary>
    public partial class OneKeyhelp : UserControl
    {
        public OneKeyhelp()
        {
            InitializeComponent();
        }
      

        private void subBtn_Click(object sender, RoutedEventArgs e)
        {
            // Login state comes from the Main view model in the application's "Locator" resource;
            // if the user is not logged in, a failure message appears and no request is sent.
            if (!((ViewModelLocator)Application.Current.Resources["Locator"]).Main.IsUserLogin)
            {
                result.SetVisible(false, App.GetDynamicString("LoginFirstStr"), 2000);
                return;
            }
            loading.SetVisible(true, App.GetDynamicString("LoginingStr"));
            // Detaching before attaching leaves one subscription, so repeated clicks don't make
            // one completion run this handler several times.
            WebServiceModel.userws.leaveAMessageCompleted -= new UserService.leaveAMessageCompletedEventHandler(Userws_leaveAMessageCompleted);
            WebServiceModel.userws.leaveAMessageCompleted += new UserService.leaveAMessageCompletedEventHandler(Userws_leaveAMessageCompleted);
            WebServiceModel.userws.leaveAMessageAsync(Singleton<WebClientModel>.Instance().token, phoneTxt.Text, subTxt.Text);
        }
        void Userws_leaveAMessageCompleted(object sender, leaveAMessageCompletedEventArgs e)
        {
            loading.SetVisible(false, "");
            try
            {
                // Only code "200" counts as success. An exception while reading or parsing the
                // result is logged and shown as a network error.
                if (Singleton<JsonHelper>.Instance().GetRetByJstring(e.Result).code == "200")
                {
                    result.SetVisible(true, App.GetDynamicString("SubmitSuccessStr"), 2000);
                }
                else
                {
                    result.SetVisible(false, App.GetDynamicString("SubmitFailedStr"), 2000);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("OneKeyhelp.xaml.cs-Userws_leaveAMessageCompleted:", ex);
                result.SetVisible(false, App.GetDynamicString("NetErrorStr"), 2000);
            }
            // Detaching here means the handler runs again only after the next click re-attaches
            // it.
            WebServiceModel.userws.leaveAMessageCompleted -= new UserService.leaveAMessageCompletedEventHandler(Userws_leaveAMessageCompleted);
        }

        private void phoneTxt_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void phoneTxt_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void subTxt_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void subTxt_LostFocus(object sender, RoutedEventArgs e)
        {
        }
    }
}
