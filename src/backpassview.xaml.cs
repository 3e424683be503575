/*
 * Password-recovery form: the user enters a phone number, requests an SMS code, then submits the
 * code with a new password. GetCodeBtn_Click asks the web service for a code and getCodeBack sets
 * canRegist from the reply; OK_Click, also reached by Enter anywhere in the control, sends the
 * change only while canRegist is true. On success onModifyPass copies the three inputs into the
 * public fields and raises OnBackpass. Key handlers limit input to digits or letters and move
 * focus in a loop of phone, code, password, phone on Tab.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using PCB_Client.WebService;
using PCB_Client.Models;
using PCB_Client.UserService;

namespace PCB_Client
{
    /// <summary>
    /// BackpassView.xaml 的交互逻辑
    /// </summary>
    public partial class BackpassView : UserControl
    {
        /// <summary>
        /// Raised only after the service confirms the change, with a null sender.
        /// </summary>
        public event EventHandler OnBackpass;

        public string phone;
        public string code;
        public string pass;
        /// <summary>
        /// Set only by getCodeBack: true after a reply with code "200", false on any other reply or
        /// on an error.
        /// </summary>
        private bool canRegist;

        public BackpassView()
        {
            InitializeComponent();
            phoneTxt.KeyDown += Num_KeyDown;
            codeTxt.KeyDown += Num_KeyDown;
            passTxt.KeyDown += Pass_KeyDown;
            // PreviewKeyDown on the control tunnels before the text boxes see the key, so Enter
            // submits from any box.
            this.PreviewKeyDown += BackpassWindow_PreviewKeyDown;
            phoneTxt.PreviewKeyDown += PhoneTxt_PreviewKeyDown;
            codeTxt.PreviewKeyDown += CodeTxt_PreviewKeyDown;
            passTxt.PreviewKeyDown += PassTxt_PreviewKeyDown;
        }

        /// <summary>
        /// 按tab切换输入框
        /// </summary>
        private void PassTxt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                phoneTxt.Focus();
            }
        }

        /// <summary>
        /// 按tab切换输入框
        /// </summary>
        private void CodeTxt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                passTxt.Focus();
            }
        }

        /// <summary>
        /// enter键确认
        /// </summary>
        private void BackpassWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Both arguments are null; OK_Click does not read them.
                OK_Click(null, null);
            }
        }

        private void PhoneTxt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                codeTxt.Focus();
            }
        }
        /// <summary>
        /// 控制数字的输入
        /// </summary>
        private void Num_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Tag holds the maximum length; if Tag is missing or not a number, the exception
                // is swallowed and no limit applies.
                int count = Convert.ToInt32((sender as FrameworkElement).Tag.ToString());
                if (phoneTxt.Text.Length >= count)
                {
                    e.Handled = true;
                    return;
                }
            }
            catch (Exception)
            {
            }

            // Top-row digits pass only when Shift alone is not held, while numpad digits pass with
            // any modifiers. Every other key is marked handled.
            if ((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || (e.Key >= Key.D0 && e.Key <= Key.D9 && e.KeyboardDevice.Modifiers != ModifierKeys.Shift))
                e.Handled = false;
            else e.Handled = true;
        }

        /// <summary>
        /// 密码输入框控制
        /// </summary>
        private void Pass_KeyDown(object sender, KeyEventArgs e)
        {
            // Once six characters are entered, every key reaching this handler is marked handled.
            if (passTxt.Password.Length >= 6)
            {
                e.Handled = true;
                return;
            }
            if ((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || (e.Key >= Key.A && e.Key <= Key.Z))
                e.Handled = false;
            else if ((e.Key >= Key.D0 && e.Key <= Key.D9 && e.KeyboardDevice.Modifiers != ModifierKeys.Shift))
                e.Handled = false;
            else e.Handled = true;
        }

        private void GetCodeBtn_Click(object sender, RoutedEventArgs e)
        {
            // The phone text is sent as typed; no length or format check runs before the request.
            Singleton<WebClientModel>.Instance().GetCode(phoneTxt.Text, getCodeBack);
        }

        /// <summary>
        /// 获取验证码返回
        /// </summary>
        private void getCodeBack(object sender, getSmsCodeCompletedEventArgs e)
        {
            // Cleared first so that a failed or unreadable reply leaves OK disabled.
            canRegist = false;
            string str = "";
            try
            {
                // Reading e.Result or parsing it can throw, for example when the web call failed;
                // that lands in the outer catch and shows the network error.
                ret r = Singleton<JsonHelper>.Instance().GetRetByJstring(e.Result);
                if (r.code == "200")
                {
                    canRegist = true;
                    str = App.GetDynamicString("GetCodeSuccessStr");
                }
                else
                {
                    try
                    {
                        string[] ss = r.message.Split('#');
                        // The service message holds two languages joined by '#', with Chinese
                        // first. A message without '#' is shown whole in either language.
                        str = App.IsChinese() ? ss[0] : ss[ss.Length - 1];
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("BackpassWindow.xaml.cs-getCodeBack:", ex);
                str = App.GetDynamicString("NetErrorStr");
            }
            result.SetVisible(canRegist, str, 2000);
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Without a successful code request the click does nothing and shows no message.
            if (canRegist)
            {
                if (string.IsNullOrWhiteSpace(phoneTxt.Text) || string.IsNullOrWhiteSpace(passTxt.Password) || string.IsNullOrWhiteSpace(codeTxt.Text))
                {
                    result.SetVisible(false, App.GetDynamicString("LackInformationStr"), 2000);
                    return;
                }
                Singleton<WebClientModel>.Instance().ModifyPass(phoneTxt.Text, codeTxt.Text, passTxt.Password, onModifyPass);
                // The loading overlay is hidden again at the start of onModifyPass.
                loading.SetVisible(true, App.GetDynamicString("LoginingStr"));
            }
        }

        /// <summary>
        /// 修改密码返回
        /// </summary>
        private void onModifyPass(object sender, modifyPwdCompletedEventArgs e)
        {
            // Hidden before parsing, so the overlay closes on success, failure and error alike.
            loading.SetVisible(false, "");
            try
            {
                ret r = Singleton<JsonHelper>.Instance().GetRetByJstring(e.Result);
                if (r.code == "200")
                {
                    // The inputs are stored only here, so these fields stay unset until a change
                    // succeeds.
                    phone = phoneTxt.Text;
                    code = codeTxt.Text;
                    pass = passTxt.Password;
                    result.SetVisible(true, App.GetDynamicString("ModifySuccessStr"), 2000);
                    Backpass(null);
                }
                else
                {
                    try
                    {
                        string[] ss = r.message.Split('#');
                        // The same '#' bilingual split as in getCodeBack.
                        result.SetVisible(false, App.IsChinese() ? ss[0] : ss[ss.Length - 1], 2000);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("BackpassWindow.xaml.cs-onModifyPass:", ex);
                result.SetVisible(false, App.GetDynamicString("NetErrorStr"), 2000);
            }
        }

        private void Backpass(object obj)
        {
            if (OnBackpass != null)
                OnBackpass(obj, new EventArgs());
        }
    }
}
