/*
 * SOAP client for the user account service. Each synchronous method posts one document/literal
 * request named after itself and returns the single string from the response. Each xxxAsync twin
 * sends the same request through InvokeAsync and raises its own xxxCompleted event with the
 * callback state wrapped in typed event args. The endpoint comes from Settings at construction.
 * modifyUserVO is the only complex parameter, and the delegates and argument classes after it are
 * one per operation.
 */
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using PCB_Client.Properties;
using PCB_Client.WebService;

namespace PCB_Client.UserService
{
    /// <summary>
    /// 用户服务代理(SOAP document/literal)，地址为 Settings.PCB_Client_UserService_UserWSImpl；
    /// 每个接口返回 json 串 {code, message, data}
    /// </summary>
    [WebServiceBinding(Name = "UserWSImplSoapBinding", Namespace = UserWSImpl.NS)]
    public class UserWSImpl : SoapHttpClientProtocol
    {
        /// <summary>
        /// Used for the binding, every request and response wrapper, and modifyUserVO's XML type,
        /// so it must match the service namespace exactly.
        /// </summary>
        public const string NS = "http://service.pcb/";

        public UserWSImpl()
        {
            // Read once per instance from the application settings.
            Url = Settings.Default.PCB_Client_UserService_UserWSImpl;
        }

        /// <summary>
        /// InvokeAsync reports completion through AsyncOperationManager, so when the call starts on
        /// the UI thread the event is raised there. With no subscriber the result is dropped.
        /// </summary>
        public event getSmsCodeCompletedEventHandler getSmsCodeCompleted;
        public event registerByPhoneNumCompletedEventHandler registerByPhoneNumCompleted;
        public event loginByPwdCompletedEventHandler loginByPwdCompleted;
        public event loginBySmsCompletedEventHandler loginBySmsCompleted;
        public event modifyUserPhoneCompletedEventHandler modifyUserPhoneCompleted;
        public event modifyPwdCompletedEventHandler modifyPwdCompleted;
        public event getUserInfoCompletedEventHandler getUserInfoCompleted;
        public event modifyUserInfoCompletedEventHandler modifyUserInfoCompleted;
        public event logoutCompletedEventHandler logoutCompleted;
        public event unbindDeviceCompletedEventHandler unbindDeviceCompleted;
        public event leaveAMessageCompletedEventHandler leaveAMessageCompleted;

        /// <summary>
        /// In wrapped literal style the parameters become child elements of a getSmsCode element in
        /// NS, named after the C# parameters, so renaming a parameter changes the message sent.
        /// </summary>
        [SoapDocumentMethod("getSmsCode", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string getSmsCode(string phone)
        {
            // Invoke returns the response values as an object array whose element 0 is the return
            // string. A SOAP fault throws SoapException, and a transport failure throws
            // WebException.
            return (string)Invoke("getSmsCode", new object[] { phone })[0];
        }

        public void getSmsCodeAsync(string phone)
        {
            // The lambda receives InvokeCompletedEventArgs as object and passes it unchanged to
            // the args constructor. The user state is null, so overlapping calls of one operation
            // cannot be told apart by state.
            InvokeAsync("getSmsCode", new object[] { phone }, s => getSmsCodeCompleted?.Invoke(this, new getSmsCodeCompletedEventArgs(s)), null);
        }

        /// <summary>
        /// Registration sends phone, password and code in that order; the array order must match
        /// the parameter list.
        /// </summary>
        [SoapDocumentMethod("registerByPhoneNum", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string registerByPhoneNum(string phone, string pass, string code)
        {
            // Like every synchronous call here, this blocks the calling thread until the response
            // or a timeout.
            return (string)Invoke("registerByPhoneNum", new object[] { phone, pass, code })[0];
        }

        public void registerByPhoneNumAsync(string phone, string pass, string code)
        {
            InvokeAsync("registerByPhoneNum", new object[] { phone, pass, code }, s => registerByPhoneNumCompleted?.Invoke(this, new registerByPhoneNumCompletedEventArgs(s)), null);
        }

        /// <summary>
        /// The device address travels as the third argument alongside phone and password.
        /// </summary>
        [SoapDocumentMethod("loginByPwd", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string loginByPwd(string phone, string pass, string mac)
        {
            return (string)Invoke("loginByPwd", new object[] { phone, pass, mac })[0];
        }

        public void loginByPwdAsync(string phone, string pass, string mac)
        {
            InvokeAsync("loginByPwd", new object[] { phone, pass, mac }, s => loginByPwdCompleted?.Invoke(this, new loginByPwdCompletedEventArgs(s)), null);
        }

        /// <summary>
        /// Same shape as loginByPwd, with the SMS code in place of the password.
        /// </summary>
        [SoapDocumentMethod("loginBySms", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string loginBySms(string phone, string code, string mac)
        {
            return (string)Invoke("loginBySms", new object[] { phone, code, mac })[0];
        }

        public void loginBySmsAsync(string phone, string code, string mac)
        {
            InvokeAsync("loginBySms", new object[] { phone, code, mac }, s => loginBySmsCompleted?.Invoke(this, new loginBySmsCompletedEventArgs(s)), null);
        }

        /// <summary>
        /// The new phone comes first, then the session token and verification code.
        /// </summary>
        [SoapDocumentMethod("modifyUserPhone", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string modifyUserPhone(string newPhone, string token, string code)
        {
            return (string)Invoke("modifyUserPhone", new object[] { newPhone, token, code })[0];
        }

        public void modifyUserPhoneAsync(string newPhone, string token, string code)
        {
            InvokeAsync("modifyUserPhone", new object[] { newPhone, token, code }, s => modifyUserPhoneCompleted?.Invoke(this, new modifyUserPhoneCompletedEventArgs(s)), null);
        }

        /// <summary>
        /// Password change authenticates with phone and code rather than a token.
        /// </summary>
        [SoapDocumentMethod("modifyPwd", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string modifyPwd(string phone, string pass, string code)
        {
            return (string)Invoke("modifyPwd", new object[] { phone, pass, code })[0];
        }

        public void modifyPwdAsync(string phone, string pass, string code)
        {
            InvokeAsync("modifyPwd", new object[] { phone, pass, code }, s => modifyPwdCompleted?.Invoke(this, new modifyPwdCompletedEventArgs(s)), null);
        }

        /// <summary>
        /// Token-only query; the user data comes back inside the returned json string.
        /// </summary>
        [SoapDocumentMethod("getUserInfo", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string getUserInfo(string token)
        {
            return (string)Invoke("getUserInfo", new object[] { token })[0];
        }

        public void getUserInfoAsync(string token)
        {
            InvokeAsync("getUserInfo", new object[] { token }, s => getUserInfoCompleted?.Invoke(this, new getUserInfoCompletedEventArgs(s)), null);
        }

        /// <summary>
        /// The user object is serialized as an XML element in NS using modifyUserVO's XmlType.
        /// </summary>
        [SoapDocumentMethod("modifyUserInfo", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string modifyUserInfo(modifyUserVO user, string token, string mac)
        {
            return (string)Invoke("modifyUserInfo", new object[] { user, token, mac })[0];
        }

        public void modifyUserInfoAsync(modifyUserVO user, string token, string mac)
        {
            InvokeAsync("modifyUserInfo", new object[] { user, token, mac }, s => modifyUserInfoCompleted?.Invoke(this, new modifyUserInfoCompletedEventArgs(s)), null);
        }

        /// <summary>
        /// Sends only the token.
        /// </summary>
        [SoapDocumentMethod("logout", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string logout(string token)
        {
            return (string)Invoke("logout", new object[] { token })[0];
        }

        public void logoutAsync(string token)
        {
            InvokeAsync("logout", new object[] { token }, s => logoutCompleted?.Invoke(this, new logoutCompletedEventArgs(s)), null);
        }

        /// <summary>
        /// Token plus device address identifies which binding to remove.
        /// </summary>
        [SoapDocumentMethod("unbindDevice", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string unbindDevice(string token, string mac)
        {
            return (string)Invoke("unbindDevice", new object[] { token, mac })[0];
        }

        public void unbindDeviceAsync(string token, string mac)
        {
            InvokeAsync("unbindDevice", new object[] { token, mac }, s => unbindDeviceCompleted?.Invoke(this, new unbindDeviceCompletedEventArgs(s)), null);
        }

        /// <summary>
        /// Sends token, contact phone and message text in that order.
        /// </summary>
        [SoapDocumentMethod("leaveAMessage", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string leaveAMessage(string token, string phone, string content)
        {
            return (string)Invoke("leaveAMessage", new object[] { token, phone, content })[0];
        }

        public void leaveAMessageAsync(string token, string phone, string content)
        {
            InvokeAsync("leaveAMessage", new object[] { token, phone, content }, s => leaveAMessageCompleted?.Invoke(this, new leaveAMessageCompletedEventArgs(s)), null);
        }
    }

    /// <summary>
    /// 修改用户信息的参数；xxxSpecified 为 false 时不发送对应的值
    /// </summary>
    [XmlType(Namespace = UserWSImpl.NS)]
    public class modifyUserVO
    {
        /// <summary>
        /// String properties left null are omitted from the request by XmlSerializer.
        /// </summary>
        public string userAddress { get; set; }
        public string userArea { get; set; }
        public int userAreaId { get; set; }
        /// <summary>
        /// XmlIgnore keeps the flag itself off the wire. XmlSerializer sends userAreaId only when
        /// this flag is true, so an area id of 0 is still sent if specified.
        /// </summary>
        [XmlIgnore]
        public bool userAreaIdSpecified { get; set; }
        public string userCity { get; set; }
        public int userId { get; set; }
        /// <summary>
        /// Likewise, userId 5 with userIdSpecified false sends no userId element.
        /// </summary>
        [XmlIgnore]
        public bool userIdSpecified { get; set; }
        public string userName { get; set; }
        public string userProvince { get; set; }
    }

    /// <summary>
    /// One handler type per operation, so each event's handler receives its typed args; sender is
    /// the proxy instance.
    /// </summary>
    public delegate void getSmsCodeCompletedEventHandler(object sender, getSmsCodeCompletedEventArgs e);
    public delegate void registerByPhoneNumCompletedEventHandler(object sender, registerByPhoneNumCompletedEventArgs e);
    public delegate void loginByPwdCompletedEventHandler(object sender, loginByPwdCompletedEventArgs e);
    public delegate void loginBySmsCompletedEventHandler(object sender, loginBySmsCompletedEventArgs e);
    public delegate void modifyUserPhoneCompletedEventHandler(object sender, modifyUserPhoneCompletedEventArgs e);
    public delegate void modifyPwdCompletedEventHandler(object sender, modifyPwdCompletedEventArgs e);
    public delegate void getUserInfoCompletedEventHandler(object sender, getUserInfoCompletedEventArgs e);
    public delegate void modifyUserInfoCompletedEventHandler(object sender, modifyUserInfoCompletedEventArgs e);
    public delegate void logoutCompletedEventHandler(object sender, logoutCompletedEventArgs e);
    public delegate void unbindDeviceCompletedEventHandler(object sender, unbindDeviceCompletedEventArgs e);
    public delegate void leaveAMessageCompletedEventHandler(object sender, leaveAMessageCompletedEventArgs e);

    /// <summary>
    /// Each args class only forwards the invoke state to WSCompletedEventArgs. The internal
    /// constructors mean only this assembly creates them, and distinct types keep handlers
    /// operation-specific.
    /// </summary>
    public class getSmsCodeCompletedEventArgs : WSCompletedEventArgs { internal getSmsCodeCompletedEventArgs(object state) : base(state) { } }
    public class registerByPhoneNumCompletedEventArgs : WSCompletedEventArgs { internal registerByPhoneNumCompletedEventArgs(object state) : base(state) { } }
    public class loginByPwdCompletedEventArgs : WSCompletedEventArgs { internal loginByPwdCompletedEventArgs(object state) : base(state) { } }
    public class loginBySmsCompletedEventArgs : WSCompletedEventArgs { internal loginBySmsCompletedEventArgs(object state) : base(state) { } }
    public class modifyUserPhoneCompletedEventArgs : WSCompletedEventArgs { internal modifyUserPhoneCompletedEventArgs(object state) : base(state) { } }
    public class modifyPwdCompletedEventArgs : WSCompletedEventArgs { internal modifyPwdCompletedEventArgs(object state) : base(state) { } }
    public class getUserInfoCompletedEventArgs : WSCompletedEventArgs { internal getUserInfoCompletedEventArgs(object state) : base(state) { } }
    public class modifyUserInfoCompletedEventArgs : WSCompletedEventArgs { internal modifyUserInfoCompletedEventArgs(object state) : base(state) { } }
    public class logoutCompletedEventArgs : WSCompletedEventArgs { internal logoutCompletedEventArgs(object state) : base(state) { } }
    public class unbindDeviceCompletedEventArgs : WSCompletedEventArgs { internal unbindDeviceCompletedEventArgs(object state) : base(state) { } }
    public class leaveAMessageCompletedEventArgs : WSCompletedEventArgs { internal leaveAMessageCompletedEventArgs(object state) : base(state) { } }
}
