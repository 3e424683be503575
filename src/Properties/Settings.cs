/*
 * Typed, read-only access to the service endpoints the client uses. One instance, wrapped by
 * Synchronized, is shared through Default, and each property reads its value by key from the
 * settings store. Application-scoped settings cannot be saved at run time. The DefaultSettingValue
 * attribute supplies the value whenever the config file has no matching entry.
 */
namespace PCB_Client.Properties
{
    /// <summary>
    /// 服务地址，值在 app.config 的 applicationSettings 中
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized returns a thread-safe wrapper, so Default can be read from any thread.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Marks the value as a web-service URL. UserWSImpl's constructor reads
        /// PCB_Client_UserService_UserWSImpl as its endpoint.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1:5080/CommonService/GetIp")]
        public string PCB_Client_CommonService_GetIp
        {
            // The indexer key must equal the property name exactly; the indexer returns object, so
            // the value is cast back to string.
            get { return ((string)(this["PCB_Client_CommonService_GetIp"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1:5080/CommonService/GetNotify")]
        public string PCB_Client_CommonService_GetNotify
        {
            get { return ((string)(this["PCB_Client_CommonService_GetNotify"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1:5080/UserService")]
        public string PCB_Client_UserService_UserWSImpl
        {
            get { return ((string)(this["PCB_Client_UserService_UserWSImpl"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1:5080/BusinessService")]
        public string PCB_Client_BusinessService_BusinessWSImpl
        {
            get { return ((string)(this["PCB_Client_BusinessService_BusinessWSImpl"])); }
        }

        /// <summary>
        /// This endpoint has no WebServiceUrl marker and is an ordinary string setting.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1:5080/oss")]
        public string PCB_Client_Oss_EndPoint
        {
            get { return ((string)(this["PCB_Client_Oss_EndPoint"])); }
        }
    }
}
