/*
 * A WPF login panel that offers two ways in, chosen by the tab control: phone plus SMS code on tab
 * 0, and phone plus password on any other tab. Requests go through the shared WebClientModel
 * singleton with a callback. Each callback parses the JSON reply, treats code "200" as success,
 * stores the returned token and raises OnLogin so the host can switch views. The canLogin flag
 * ties the code request to SMS login, and key filters limit what can be typed into the fields.
 */
using GalaSoft.MvvmLight.Messaging;
using PCB.UI;
using PCB_Client.Models;
using PCB_Client.WebService;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PCB_Client
{
    /// <summary>
    /// LoginView.xaml 的交互逻辑
    /// </summary>
    public partial class LoginView : UserControl
    {
        /// <summary>
        /// Filled only after a login request has been accepted for sending. The password callback
        /// later copies phone and pass into WebClientModel.
        /// </summary>
        public string phone, code, pass;
        /// <summary>
        /// Starts true, so SMS login is allowed before any code has been requested. getCodeBack
        /// clears it and sets it again only on a "200" reply.
        /// </summary>
        bool canLogin = true;
        public LoginView()
        {
            this.InitializeComponent();
            // Preview events on the control itself see Enter before the child boxes do, so Enter
            // triggers login from any field.
            this.PreviewKeyDown += (LoginWindow_PreviewKeyDown);
            this.phoneTxt.PreviewKeyDown += (PhoneTxt_PreviewKeyDown);
            this.codeTxt.PreviewKeyDown += (CodeTxt_PreviewKeyDown);
            this.phoneTxt2.PreviewKeyDown += (PhoneTxt2_PreviewKeyDown);
            this.passBox.PreviewKeyDown += (PassBox_PreviewKeyDown);
        }

        /// <summary>
        /// Tab from the password box goes to the phone box of the password tab, so focus cycles
        /// within that pair.
        /// </summary>
        private void PassBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                this.phoneTxt2.Focus();
            }
        }

        private void PhoneTxt2_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                this.passBox.Focus();
            }
        }

        private void CodeTxt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                this.phoneTxt.Focus();
            }
        }

        /// <summary>
        /// Tab from the SMS-tab phone box goes to the code box, and CodeTxt_PreviewKeyDown sends it
        /// back, keeping focus on that tab.
        /// </summary>
        private void PhoneTxt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                this.codeTxt.Focus();
            }
        }
        //注册、登录、找回的验证码
        private void Num_KeyDown(object sender, KeyEventArgs e)
        {
            // The Tag of the sender holds the maximum length as text. If Tag is missing or not
            // numeric, the exception is swallowed and only the digit filter below applies.
            try
            {
                int maxLength = Convert.ToInt32((sender as FrameworkElement).Tag.ToString());
                if (sender is TextBox && (sender as TextBox).Text.Length >= maxLength) { e.Handled = true; return; }
                if (sender is PasswordBox && (sender as PasswordBox).Password.Length >= maxLength) { e.Handled = true; return; }
            }
            catch (Exception) { }
            if (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) { e.Handled = false; return; }//小键盘上的数字键
            // Shift plus a top-row digit is rejected because it types a symbol rather than a
            // digit.
            if (e.Key >= Key.D0 && e.Key <= Key.D9 && e.KeyboardDevice.Modifiers != ModifierKeys.Shift) { e.Handled = false; return; }//大键盘上的数字键
            // Any key that is not an allowed digit is marked handled, so it never reaches the box.
            e.Handled = true;
        }
        //密码密码框
        private void Pass_KeyDown(object sender, KeyEventArgs e)
        {
            // Once six characters are entered, every further key is swallowed.
            if (passBox.Password.Length >= 6) { e.Handled = true; return; }
            if (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9 || e.Key >= Key.A && e.Key <= Key.Z) { e.Handled = false; return; }//小键盘上的数字键,字母
            if (e.Key >= Key.D0 && e.Key <= Key.D9 && e.KeyboardDevice.Modifiers != ModifierKeys.Shift) { e.Handled = false; return; }//大键盘上的数字键
            e.Handled = true;
        }
        private void getCodeButton_Click(object sender, RoutedEventArgs e)
        {
            Singleton<WebClientModel>.Instance().GetCode(phoneTxt.Text, this.getCodeBack);
        }
        private void getCodeBack(object sender, UserService.getSmsCodeCompletedEventArgs e)
        {
            // Cleared first so that a failed or unparseable reply leaves SMS login blocked.
            this.canLogin = false;
            string str= "";
            try
            {
                ret retstr = Singleton<JsonHelper>.Instance().GetRetByJstring(e.Result);
                if (retstr.code == "200")
                {
                    this.canLogin = true;
                    str=App.GetDynamicString("GetCodeSuccessStr");
                }
                else
                {
                    // Service messages have the form "Chinese#English". A message without '#' is
                    // shown whole.
                    string[] strs = (retstr.message).Split('#');
                    // The Chinese UI takes the first part and other languages take the last. For
                    // "A#B" this gives "A" or "B", and for "A" both give "A". A null message
                    // throws and falls into the network-error branch.
                    str = App.IsChinese() ? strs[0] : strs[strs.Length - 1];
                }
            }
            catch (Exception)
            {
                str=App.GetDynamicString("NetErrorStr");
            }
            // canLogin also serves as the success flag, so the message style matches whether login
            // is now possible.
            result.SetVisible(this.canLogin, str, 2000);
        }

        private void LoginWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Passing nulls is fine because loginButton_Click reads neither argument.
                this.loginButton_Click(null, null);
            }
        }
        private void loginButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.tabControl.SelectedIndex == 0)
            {
                // When canLogin is false, pressing login on the SMS tab does nothing and shows no
                // message.
                if (this.canLogin)
                {
                    if (String.IsNullOrWhiteSpace(this.phoneTxt.Text) || String.IsNullOrWhiteSpace(this.codeTxt.Text))
                    {
                        this.result.SetVisible(false, App.GetDynamicString("LackInformationStr"), 2000);
                        return;
                    }
                    // A false return means the request was not sent, so NoDeviceStr is shown and
                    // phone and code are not kept.
                    if (Singleton<WebClientModel>.Instance().LoginByCode(this.phoneTxt.Text, this.codeTxt.Text, this.loginSmsBack))
                    {
                        this.loading.SetVisible(true, App.GetDynamicString("LoginingStr"));
                        this.phone = this.phoneTxt.Text;
                        this.code = this.codeTxt.Text;
                    }
                    else
                    {
                        this.result.SetVisible(false, App.GetDynamicString("NoDeviceStr"), 2000);
                    }    
                }
            }
            else
            {
                if (String.IsNullOrWhiteSpace(this.phoneTxt2.Text) || String.IsNullOrWhiteSpace(this.passBox.Password))
                {
                    this.result.SetVisible(false, App.GetDynamicString("LackInformationStr"), 2000);
                    return;
                }
                if (Singleton<WebClientModel>.Instance().LoginByPass(this.phoneTxt2.Text, this.passBox.Password, this.loginPassBack))
                {
                    this.loading.SetVisible(true, App.GetDynamicString("LoginingStr"));
                    this.phone = this.phoneTxt2.Text;
                    this.pass = this.passBox.Password;
                }
                else
                {
                    this.result.SetVisible(false, App.GetDynamicString("NoDeviceStr"), 2000);
                }   
            }
        }
        private void loginSmsBack(object sender, UserService.loginBySmsCompletedEventArgs e)
        {
            // The loading overlay is hidden before parsing so it clears on success, failure and
            // exceptions alike.
            this.loading.SetVisible(false, "");
            try
            {
                ret retstr = Singleton<JsonHelper>.Instance().GetRetByJstring(e.Result);
                if (retstr.code == "200")
                {
                    // Only the token is stored on this path. Unlike loginPassBack, userPhone is
                    // not set here.
                    Singleton<WebClientModel>.Instance().token = retstr.data;
                    this.result.SetVisible(true, App.GetDynamicString("LoginSuccessStr"), 2000);
                    // Raised after the success message so the host's handler runs once the token
                    // is already available.
                    this.Login(null);
                }
                else
                {
                    // A message without '#' is shown whole.
                    try
                    {
                        string[] strs = (retstr.message).Split('#');
                        this.result.SetVisible(false, App.IsChinese() ? strs[0] : strs[strs.Length - 1], 2000);
                    }
                    catch (Exception) { }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("LoginWindow.xaml.cs-loginSmsBack:", ex);
                this.result.SetVisible(false, App.GetDynamicString("NetErrorStr"), 2000);
            }
        }
        private void loginPassBack(object sender, PCB_Client.UserService.loginByPwdCompletedEventArgs e)
        {
            this.loading.SetVisible(false, "");
            try
            {
                ret retstr = Singleton<JsonHelper>.Instance().GetRetByJstring(e.Result);
                if (retstr.code == "200")
                {
                    Singleton<WebClientModel>.Instance().token = retstr.data;
                    // Copies the values saved in loginButton_Click when the request was sent, not
                    // the current text of the boxes.
                    Singleton<WebClientModel>.Instance().userPhone = this.phone;
                    Singleton<WebClientModel>.Instance().userPass = this.pass;
                    this.result.SetVisible(true, App.GetDynamicString("LoginSuccessStr"), 2000);
                    this.Login(null);
                }
                else
                {
                    try
                    {
                        string[] strs = (retstr.message).Split('#');
                        this.result.SetVisible(false, App.IsChinese() ? strs[0] : strs[strs.Length - 1], 2000);
                    }
                    catch (Exception) { }
                }
            }
            catch (Exception ex)
            {
                // Parse or service failures are logged with this tag and reported to the user as a
                // network error.
                LogHelper.WriteLog("LoginWindow.xaml.cs-loginPassBack:", ex);
                this.result.SetVisible(false, App.GetDynamicString("NetErrorStr"), 2000);
            }
        }

        private void registButton_Click(object sender, RoutedEventArgs e)
        {
            this.Register(null);
        }

        private void backButton_Click(object sender, RoutedEventArgs e)
        {
            this.Backpass(null);
        }

        #region 进入注册
        public event EventHandler OnRegister;
        private void Register(object obj)
        {
            //进入注册
            if (this.OnRegister != null)
            {
                // The calls in this file always pass null as obj, so handlers receive a null
                // sender.
                this.OnRegister(obj, new EventArgs());
            }
        }
        #endregion

        #region 进入修改密码
        public event EventHandler OnBackpass;
        private void Backpass(object obj)
        {
            //进入修改密码
            if (this.OnBackpass != null)
            {
                // Handlers are raised only if one is attached. With none attached, clicking back
                // does nothing.
                this.OnBackpass(obj, new EventArgs());
            }
        }
        #endregion

        #region 登录
        public event EventHandler OnLogin;
        private void Login(object obj)
        {
            //登录
            if (this.OnLogin != null)
            {
                // Raised only from the two login callbacks after a "200" reply.
                this.OnLogin(obj, new EventArgs());
            }
        }
        #endregion
    }
}
