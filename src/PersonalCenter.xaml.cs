/*
 * Shows and edits the logged-in user's profile, and handles logout and device unbinding.
 * LoadUserInfo fetches the profile asynchronously, and OnGetUserInfo stores it in two separate
 * objects and fills the text boxes. OK copies the boxes into cache and sends it, reloading on a
 * "200" reply, while Cancel refills the boxes from user. Logout and unbind require a logged-in
 * user and a confirmed dialog, and a successful unbind goes on to log out. A successful logout
 * clears the page and blanks the stored phone and password.
 */
using PCB_Client.ChildWindow;
using PCB_Client.Helpers;
using PCB_Client.Models;
using PCB_Client.UserService;
using PCB_Client.WebService;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using System.Xml.Linq;

namespace PCB_Client
{
    /// <summary>
    /// PersonalCenter.xaml 的交互逻辑
    /// </summary>
    public partial class PersonalCenter : UserControl
    {
        /// <summary>
        /// Values last read from the server; setpage shows these.
        /// </summary>
        private ret_data_user user = new ret_data_user();

        /// <summary>
        /// Edited copy sent on OK; kept apart from user so unsaved edits never leak into what
        /// Cancel restores.
        /// </summary>
        private ret_data_user cache = new ret_data_user();

        public PersonalCenter()
        {
            InitializeComponent();
        }

        private void okBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Copies the typed text into cache first so the request carries it; exceptions
                // while sending are discarded without a message.
                getpage();
                Singleton<WebClientModel>.Instance().ModifyUserInfo(cache, onModifyUserInfo);
            }
            catch (Exception ex)
            {
                
            }
        }

        void onModifyUserInfo(object sender, modifyUserInfoCompletedEventArgs e)
        {
            try
            {
                ret resJo = Singleton<JsonHelper>.Instance().GetRetByJstring(e.Result);

                
                // Any other code leaves the page unchanged and shows nothing; errors reading or
                // parsing the result log and show the network error.
                if (resJo.code == "200")
                {
                    this.result1.SetVisible(true, App.GetDynamicString("ModifySuccessStr"), 2000);
                    // The server now holds the edited values; read them back for Cancel.
                    LoadUserInfo();
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("PersonalCenter.xaml.cs-onModifyUserInfo:", ex);
                this.result1.SetVisible(false, App.GetDynamicString("NetErrorStr"), 2000);
            }
        }

        public void LoadUserInfo()
        {
            // Asynchronous; OnGetUserInfo handles the reply.
            Singleton<WebClientModel>.Instance().GetUserInfo(OnGetUserInfo);
        }

        private void OnGetUserInfo(object sender, getUserInfoCompletedEventArgs e)
        {
            try
            {
                ret resJo = Singleton<JsonHelper>.Instance().GetRetByJstring(e.Result);
                
                if (resJo.code == "200")
                {
                    // Two copies: getpage edits cache, and Cancel restores user, the values the
                    // server holds.
                    this.user = Singleton<JsonHelper>.Instance().GetObjectByJstring<ret_data_user>(resJo.data);
                    // Parsed a second time so both fields hold distinct objects; sharing one would
                    // let getpage's edits change what Cancel restores.
                    this.cache = Singleton<JsonHelper>.Instance().GetObjectByJstring<ret_data_user>(resJo.data);

                    setpage();
                }               

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("PersonalCenter.xaml.cs-OnGetUserInfo:", ex);
                this.result1.SetVisible(false, App.GetDynamicString("NetErrorStr"), 2000);
            }
        }

        /// <summary>
        /// Discards unsaved typing; cache is overwritten from the boxes at the next OK.
        /// </summary>
        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            setpage();
        }

        private void setpage()
        {
            this.nameTxt.Text = this.user.userName;
            this.phoneTxt.Text = this.user.userPhone;
            this.addressTxt.Text = this.user.userAddress;

            // The account box shows the phone number, and the device box shows the client's mac.
            this.actTxt.Text = this.user.userPhone;
            this.dnoTxt.Text = Singleton<WebClientModel>.Instance().mac;
        }

        private void getpage()
        {
            this.cache.userName = this.nameTxt.Text;
            this.cache.userPhone = this.phoneTxt.Text;
            this.cache.userAddress = this.addressTxt.Text;

        }

        private void clearPage()
        {
            this.nameTxt.Text = "";
            this.phoneTxt.Text = "";
            this.addressTxt.Text = "";

            this.actTxt.Text = "";
            this.dnoTxt.Text = "";
        }

        private void logout_Click(object sender, RoutedEventArgs e)
        {
            if(!((ViewModelLocator)Application.Current.Resources["Locator"]).Main.IsUserLogin)
                return;
            bool? dlgRes = StringWindow.Show(App.GetDynamicString("IsLogoutStr"), this);
            if (dlgRes != true)
                return;

            // Removing before adding keeps exactly one subscription even after repeated clicks or
            // a previous call that threw before unsubscribing.
            WebServiceModel.userws.logoutCompleted -= new logoutCompletedEventHandler(Userws_logoutCompleted);
            WebServiceModel.userws.logoutCompleted += new logoutCompletedEventHandler(Userws_logoutCompleted);
            WebServiceModel.userws.logoutAsync(Singleton<WebClientModel>.Instance().token);
        }

        void Userws_logoutCompleted(object sender, logoutCompletedEventArgs e)
        {
            try
            {
                // On any other code the login state stays unchanged, but the handler is still
                // removed below.
                if (Singleton<JsonHelper>.Instance().GetRetByJstring(e.Result).code == "200")
                {
                    ((ViewModelLocator)Application.Current.Resources["Locator"]).Main.IsOnline = false;
                    ((ViewModelLocator)Application.Current.Resources["Locator"]).Main.IsUserLogin = false;
                    this.clearPage();
                    UpdateUserCache();
                }

                WebServiceModel.userws.logoutCompleted -= new logoutCompletedEventHandler(Userws_logoutCompleted);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("PersonalCenter.xaml.cs-Userws_logoutCompleted:", ex);
                this.result1.SetVisible(false, App.GetDynamicString("NetErrorStr"), 2000);
            }
        }

        private void unbind_Click(object sender, RoutedEventArgs e)
        {
            if(!((ViewModelLocator)Application.Current.Resources["Locator"]).Main.IsUserLogin)
                return;

            bool? dlgRes = StringWindow.Show(App.GetDynamicString("IsUnbindStr"), this);
            if (dlgRes != true)
                return;
            // Without a device mac there is nothing to unbind, so no request is sent.
            if (string.IsNullOrWhiteSpace(Singleton<WebClientModel>.Instance().mac))
                return;

            WebServiceModel.userws.unbindDeviceCompleted -= new unbindDeviceCompletedEventHandler(Userws_unbindDeviceCompleted);
            WebServiceModel.userws.unbindDeviceCompleted += new unbindDeviceCompletedEventHandler(Userws_unbindDeviceCompleted);
            WebServiceModel.userws.unbindDeviceAsync(Singleton<WebClientModel>.Instance().token, Singleton<WebClientModel>.Instance().mac);
        }

        void Userws_unbindDeviceCompleted(object sender, unbindDeviceCompletedEventArgs e)
        {
            try
            {
                // Detached first, so a later unbind does not run this handler twice.
                WebServiceModel.userws.unbindDeviceCompleted -= new unbindDeviceCompletedEventHandler(Userws_unbindDeviceCompleted);
                ret resJo = Singleton<JsonHelper>.Instance().GetRetByJstring(e.Result);

                if (resJo.code == "200")
                {
                    ((ViewModelLocator)Application.Current.Resources["Locator"]).Main.IsOnline = false;
                    // The logout is queued through the dispatcher helper onto the UI thread; its
                    // completion then clears the page and configuration, as a confirmed manual
                    // logout does, without asking again.
                    GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        WebServiceModel.userws.logoutCompleted -= new logoutCompletedEventHandler(Userws_logoutCompleted);
                        WebServiceModel.userws.logoutCompleted += new logoutCompletedEventHandler(Userws_logoutCompleted);
                        WebServiceModel.userws.logoutAsync(Singleton<WebClientModel>.Instance().token);
                    });
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("PersonalCenter.xaml.cs-Userws_unbindDeviceCompleted:", ex);
                this.result1.SetVisible(false, App.GetDynamicString("NetErrorStr"), 2000);
            }
        }

        /// <summary>
        /// 更新配置文件里的用户信息
        /// </summary>
        public void UpdateUserCache()
        {
            // Blanks the phone and password in the view model and in the first UserSetting element
            // of ConfigureFile.xml; the file is saved even when no UserSetting exists, and any
            // error is discarded after the view-model fields are already blank.
            try
            {
                ((ViewModelLocator)Application.Current.Resources["Locator"]).Main.UserInfo.Phone = "";
                ((ViewModelLocator)Application.Current.Resources["Locator"]).Main.UserInfo.Password = "";
                string strConfigFilePath = System.AppDomain.CurrentDomain.BaseDirectory + "ConfigureFile\\ConfigureFile.xml";
                XElement xl = XElement.Load(strConfigFilePath);
                var eles = from ele in xl.Elements("UserSetting") select ele;
                if (eles.Count() > 0)
                {
                    var ele = eles.First();
                    ele.Element("Phone").Value = "";
                    ele.Element("Password").Value = "";
                }
                xl.Save(strConfigFilePath);
            }
            catch (Exception ex) { }
        }
    }
}
