/*
 * Phone-number registration panel: the user requests an SMS code, then submits phone, code and
 * password through the shared web client, and replies arrive in callbacks that update the loading
 * and result overlays. canRegist gates submission. It becomes true only when a code request
 * answers "200", is cleared while a registration request is pending, and is restored when that
 * reply arrives. Key handlers restrict the fields to digits or letters and digits, cycle Tab focus
 * from phone to code to password and back, and treat Return anywhere as a submit. On success the
 * entered values are copied into the public fields and OnRegister is raised; the login button
 * raises OnGotoLogin.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PCB_Client.Models;
using PCB_Client.WebService;
using PCB_Client.UserService;
using System.Windows.Threading;

namespace PCB_Client
{
    /// <summary>
    /// RegisterView.xaml 的交互逻辑
    /// </summary>
    public partial class RegisterView : UserControl
    {
        /// <summary>
        /// phone, code and pass are filled only after a successful registration, just before
        /// OnRegister is raised, so its handlers can read them.
        /// </summary>
        public string phone;

        public string code;

        public string pass;

        /// <summary>
        /// Starts false, so submitting does nothing until a code request has succeeded.
        /// </summary>
        private bool canRegist;

        public event EventHandler OnGotoLogin;
        private void GotoLogin(object obj)
        {
            if (OnGotoLogin != null)
                OnGotoLogin(obj, new EventArgs());
        }

        public event EventHandler OnRegister;
        private void Register(object obj)
        {
            if (OnRegister != null)
                OnRegister(obj, new EventArgs());
        }

        public RegisterView()
        {
            InitializeComponent();

            getCodeBtn.Click += new RoutedEventHandler(GetCodeBtn_Click);
            registBtn.Click += new RoutedEventHandler(RegistBtn_Click);
            loginBtn.Click += new RoutedEventHandler(LoginBtn_Click);

            phoneTxt.KeyDown += Num_KeyDown;
            codeTxt.KeyDown += Num_KeyDown;
            passTxt.KeyDown += Pass_KeyDown;

            phoneTxt.PreviewKeyDown += PhoneTxt_PreviewKeyDown;
            codeTxt.PreviewKeyDown += CodeTxt_PreviewKeyDown;
            passTxt.PreviewKeyDown += PassTxt_PreviewKeyDown;
            this.PreviewKeyDown += RegistWindow_PreviewKeyDown;

        }

        /// <summary>
        /// Return pressed anywhere in the control, including inside the text boxes, submits. The
        /// click handler ignores its arguments, so null is passed for both.
        /// </summary>
        private void RegistWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                RegistBtn_Click(null, null);
            }
        }

        private void PassTxt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                phoneTxt.Focus();
            }
        }

        private void CodeTxt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                passTxt.Focus();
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
        /// Digit filter for the phone and code boxes. The box's Tag holds its maximum length: with
        /// Tag "11" and 11 characters already typed, every further key is blocked. If Tag is
        /// missing or not a number, the exception is swallowed and only the digit check applies.
        /// </summary>
        private void Num_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                TextBox tb = sender as TextBox;
                int count = Convert.ToInt32(tb.Tag.ToString());
                if (tb.Text.Length >= count)
                {
                    e.Handled = true;
                    return;
                }
            }
            catch(Exception ex)
            {

            }

            if (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9)
            {
                e.Handled = false;
                return;
            }
            // Digit-row keys count only without Shift, since Shift turns them into symbols.
            // Number-pad digits are always allowed.
            if (e.Key >= Key.D0 && e.Key <= Key.D9 && e.KeyboardDevice.Modifiers != ModifierKeys.Shift)
            {
                e.Handled = false;
                return;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Password filter: at most 6 characters, made of letters A to Z and digits. Letters are
        /// accepted with Shift held, but digit-row keys are not.
        /// </summary>
        private void Pass_KeyDown(object sender, KeyEventArgs e)
        {
            if (passTxt.Password.Length >= 6)
            {
                e.Handled = true;
                return;
            }
            if (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9 || e.Key >= Key.A && e.Key <= Key.Z)
            {
                e.Handled = false;
                return;
            }
            if (e.Key >= Key.D0 && e.Key <= Key.D9 && e.KeyboardDevice.Modifiers != ModifierKeys.Shift)
            {
                e.Handled = false;
                return;
            }
            e.Handled = true;
        }

        void LoginBtn_Click(object sender, RoutedEventArgs e)
        {
            GotoLogin(null);
        }

        void RegistBtn_Click(object sender, RoutedEventArgs e)
        {
            // While canRegist is false the submit is ignored silently, with no message.
            if (canRegist)
            {
                //进行本地化判断
                if (string.IsNullOrWhiteSpace(phoneTxt.Text) || string.IsNullOrWhiteSpace(passTxt.Password) || string.IsNullOrWhiteSpace(codeTxt.Text))
                {

                    // Any blank field shows LackInformationStr for 2000 ms, and nothing is sent.
                    result.SetVisible(false, App.GetDynamicString("LackInformationStr"), 2000);
                    return;
                }
                else
                {
                    // Runs asynchronously; the reply arrives in RegisterBack and the loading
                    // overlay stays up until then. Return is ignored while the request is pending.
                    canRegist = false;
                    Singleton<WebClientModel>.Instance().Register(phoneTxt.Text, codeTxt.Text,passTxt.Password, RegisterBack);
                    loading.SetVisible(true, App.GetDynamicString("RegistringStr"));
                }
            }
        }

        /// <summary>
        /// Hides the loading overlay and re-enables submitting before parsing, so a failed or
        /// faulty reply still allows another try. Any exception from reading or parsing the reply
        /// is logged and shown as NetErrorStr.
        /// </summary>
        void RegisterBack(object sender, registerByPhoneNumCompletedEventArgs e)
        {
            loading.SetVisible(false, "");
            canRegist = true;
            try
            {
                ret tmpRet = Singleton<JsonHelper>.Instance().GetRetByJstring(e.Result);
                // The outcome is applied through the application dispatcher, and code "200" counts
                // as success.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (tmpRet.code == "200")
                        {
                            phone = phoneTxt.Text;
                            code = codeTxt.Text;
                            pass = passTxt.Password;
                            result.SetVisible(true, App.GetDynamicString("RegistSuccessStr"), 2000);
                            Register(null);
                        }
                        else
                        {
                            try
                            {
                                // Server errors are "Chinese#English"; a message without '#'
                                // is shown whole.
                                string[] resultArr = tmpRet.message.Split('#');
                                // For "中文#English", Chinese mode shows the first part and other
                                // languages show the last part. If message is null, the exception
                                // is swallowed and no message is shown.
                                result.SetVisible(false, App.IsChinese() ? resultArr[0] : resultArr[resultArr.Length - 1], 2000);
                            }
                            catch (Exception ex) { }
                        }
                    }));
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("RegistWindow.xaml.cs-RegisterBack:", ex);
                result.SetVisible(false, App.GetDynamicString("NetErrorStr"), 2000);
            }
        }

        void GetCodeBtn_Click(object sender, RoutedEventArgs e)
        {
            // The phone text is sent unchecked, and the reply is handled in getCodeBack.
            Singleton<WebClientModel>.Instance().GetCode(phoneTxt.Text, getCodeBack);
        }

        /// <summary>
        /// Clears canRegist first so that a failed or faulty code request blocks registration. The
        /// same flag then selects the success or failure style of the result overlay.
        /// </summary>
        void getCodeBack(object sender, getSmsCodeCompletedEventArgs e)
        {
            //判断是否可以重新获取验证码(判断获取是否成功)
            canRegist = false;
            //格式化返回信息
            string resultStr = "";
            try
            {
                ret tmpRet = Singleton<JsonHelper>.Instance().GetRetByJstring(e.Result);
                if (tmpRet.code == "200")
                {
                    canRegist = true;
                    resultStr = App.GetDynamicString("GetCodeSuccessStr");
                }
                else
                {
                    try
                    {
                        string[] resultArr = tmpRet.message.Split('#');
                        // Same "Chinese#English" format as registration errors.
                        resultStr = App.IsChinese() ? resultArr[0] : resultArr[resultArr.Length - 1];
                    }
                    catch (Exception ex)
                    {
                    }

                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("RegistWindow.xaml.cs-getCodeBack:", ex);
                resultStr = App.GetDynamicString("NetErrorStr");
            }
            // One call covers success, server error and network error; resultStr stays empty only
            // if a server error message could not be split.
            result.SetVisible(canRegist, resultStr, 2000);
        }
    }
}
