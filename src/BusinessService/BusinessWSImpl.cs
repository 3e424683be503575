/*
 * A SOAP client proxy for the business web service, built on SoapHttpClientProtocol, with
 * document/literal wrapped calls in one namespace. Each operation sends its arguments in declared
 * order and returns the first result object as a string. Four operations also have an async form
 * that reports back through a matching Completed event and event-args type. The endpoint comes
 * from application settings at construction, and the xxxSpecified flags follow the XmlSerializer
 * convention, so a false flag leaves out the matching value.
 */
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using PCB_Client.Properties;
using PCB_Client.WebService;

namespace PCB_Client.BusinessService
{
    /// <summary>
    /// 业务服务代理(SOAP document/literal)，地址为 Settings.PCB_Client_BusinessService_BusinessWSImpl；
    /// 每个接口返回 json 串 {code, message, data}；xxxSpecified 为 false 时不发送对应的值
    /// </summary>
    [WebServiceBinding(Name = "BusinessWSImplSoapBinding", Namespace = BusinessWSImpl.NS)]
    public class BusinessWSImpl : SoapHttpClientProtocol
    {
        /// <summary>
        /// Namespace for the request and response wrapper elements and for the binding; it must
        /// match the service's messages exactly or the elements are not recognised.
        /// </summary>
        public const string NS = "http://service.pcb/";

        public BusinessWSImpl()
        {
            // Read once per instance; a later settings change does not reach an existing proxy
            // unless Url is set again.
            Url = Settings.Default.PCB_Client_BusinessService_BusinessWSImpl;
        }

        /// <summary>
        /// Raised from the InvokeAsync callback for every way a call ends, including error and
        /// cancellation; with no subscriber the result is dropped.
        /// </summary>
        public event deviceLoginCompletedEventHandler deviceLoginCompleted;
        public event deviceLogoutCompletedEventHandler deviceLogoutCompleted;
        public event getUploadTokenCompletedEventHandler getUploadTokenCompleted;
        public event getLastVisionCompletedEventHandler getLastVisionCompleted;

        [SoapDocumentMethod("deviceLogin", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string deviceLogin(string mac, string ip, string deviceName, long loginTime, [XmlIgnore] bool loginTimeSpecified)
        {
            // Invoke maps the array onto the parameter list by position, so the order must match
            // the signature, and each Specified flag takes its own slot; element [0] of the
            // returned array is the return value.
            return (string)Invoke("deviceLogin", new object[] { mac, ip, deviceName, loginTime, loginTimeSpecified })[0];
        }

        public void deviceLoginAsync(string mac, string ip, string deviceName, long loginTime, bool loginTimeSpecified)
        {
            // InvokeAsync returns at once and runs the callback through the asynchronous operation
            // captured at the call, so a call started on the UI thread reports back on it; the
            // callback receives the framework's completion args, which the event args wrap.
            InvokeAsync("deviceLogin", new object[] { mac, ip, deviceName, loginTime, loginTimeSpecified }, s => deviceLoginCompleted?.Invoke(this, new deviceLoginCompletedEventArgs(s)), null);
        }

        [SoapDocumentMethod("deviceLogout", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string deviceLogout(string mac, long onlineId, [XmlIgnore] bool onlineIdSpecified, long logoutTime, [XmlIgnore] bool logoutTimeSpecified)
        {
            // With onlineIdSpecified or logoutTimeSpecified false, that element is left out of the
            // request, so the service sees no value rather than 0.
            return (string)Invoke("deviceLogout", new object[] { mac, onlineId, onlineIdSpecified, logoutTime, logoutTimeSpecified })[0];
        }

        public void deviceLogoutAsync(string mac, long onlineId, bool onlineIdSpecified, long logoutTime, bool logoutTimeSpecified)
        {
            // Same pattern as deviceLoginAsync: the completion state is wrapped and handed to
            // deviceLogoutCompleted.
            InvokeAsync("deviceLogout", new object[] { mac, onlineId, onlineIdSpecified, logoutTime, logoutTimeSpecified }, s => deviceLogoutCompleted?.Invoke(this, new deviceLogoutCompletedEventArgs(s)), null);
        }

        [SoapDocumentMethod("getUploadToken", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string getUploadToken(string mac)
        {
            // The MAC address is the only input; the token comes back inside the returned string.
            return (string)Invoke("getUploadToken", new object[] { mac })[0];
        }

        public void getUploadTokenAsync(string mac)
        {
            InvokeAsync("getUploadToken", new object[] { mac }, s => getUploadTokenCompleted?.Invoke(this, new getUploadTokenCompletedEventArgs(s)), null);
        }

        /// <summary>
        /// There is no async form of this call, so it blocks the calling thread until the response
        /// arrives.
        /// </summary>
        [SoapDocumentMethod("uploadFileInfo", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string uploadFileInfo(string mac, string fileName, string fileBucket, string fileImgName, string type, long fileSize, [XmlIgnore] bool fileSizeSpecified, string token)
        {
            return (string)Invoke("uploadFileInfo", new object[] { mac, fileName, fileBucket, fileImgName, type, fileSize, fileSizeSpecified, token })[0];
        }

        [SoapDocumentMethod("listFiles", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string listFiles(string token, string mac, string type, string nameLike, int size, int no)
        {
            // size and no are ints without Specified flags, so they are always sent, 0 included.
            return (string)Invoke("listFiles", new object[] { token, mac, type, nameLike, size, no })[0];
        }

        [SoapDocumentMethod("getLastVision", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string getLastVision(string versionLine)
        {
            // Synchronous call with a single argument; getLastVisionAsync is the non-blocking
            // form.
            return (string)Invoke("getLastVision", new object[] { versionLine })[0];
        }

        public void getLastVisionAsync(string versionLine)
        {
            InvokeAsync("getLastVision", new object[] { versionLine }, s => getLastVisionCompleted?.Invoke(this, new getLastVisionCompletedEventArgs(s)), null);
        }
    }

    /// <summary>
    /// One delegate per async operation, each typed to its own event-args class.
    /// </summary>
    public delegate void deviceLoginCompletedEventHandler(object sender, deviceLoginCompletedEventArgs e);
    public delegate void deviceLogoutCompletedEventHandler(object sender, deviceLogoutCompletedEventArgs e);
    public delegate void getUploadTokenCompletedEventHandler(object sender, getUploadTokenCompletedEventArgs e);
    public delegate void getLastVisionCompletedEventHandler(object sender, getLastVisionCompletedEventArgs e);

    /// <summary>
    /// Each args class only passes the completion state on to WSCompletedEventArgs; the
    /// constructors are internal, so only this assembly creates them.
    /// </summary>
    public class deviceLoginCompletedEventArgs : WSCompletedEventArgs { internal deviceLoginCompletedEventArgs(object state) : base(state) { } }
    public class deviceLogoutCompletedEventArgs : WSCompletedEventArgs { internal deviceLogoutCompletedEventArgs(object state) : base(state) { } }
    public class getUploadTokenCompletedEventArgs : WSCompletedEventArgs { internal getUploadTokenCompletedEventArgs(object state) : base(state) { } }
    public class getLastVisionCompletedEventArgs : WSCompletedEventArgs { internal getLastVisionCompletedEventArgs(object state) : base(state) { } }
}
