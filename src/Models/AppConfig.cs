/*
 * Holds application settings as static fields with built-in defaults, which the static constructor
 * overwrites from the appSettings section of the application configuration file the first time the
 * class is used. Each setting is read on its own: an absent, blank or unparsable value falls back
 * to a default written into the constructor. If anything throws, the message is logged, and fields
 * not yet reached keep their declared initial values. GetWideTempRangeUpper maps a temperature to
 * the upper bound of one of three fixed bands.
 */
using System.Configuration;
using System;
using PCB_Client.Common;

namespace PCB_Client.Models
{
    public class AppConfig
    {
        public static string DeviceIpAddressSegment = "192.168.10.100";
        public static string DeviceSubNetMask = "255.255.255.0";
        public static bool FirstRestartDevice = true;
        public static bool AutoGain = true;
        public static bool EnableFFC = true;
        public static float FFCDownGainValue = 145;
        public static float FFCUpGainValue = 155;
        public static int FFCGainMinPointCount = 20;
        public static int SecondsBeforeFFC = 10;
        public static string Language = "en-US";
        /// <summary>
        /// The declared default is kelvin, but the static constructor replaces it with centigrade
        /// whenever the TemperatureUnit setting is absent or not an integer.
        /// </summary>
        public static TemperatureUnit TemperatureUnit = TemperatureUnit.kelvin;
        /// <summary>
        /// Looked up once through App.GetDynamicString when the class initialises; nothing in this
        /// class updates it when TemperatureUnit changes.
        /// </summary>
        public static string TemperatureUnitDesString = App.GetDynamicString("UnitCStr");
        public static int RecordVideoFPS = 9;
        /// <summary>
        /// 文件夹和软件版本号的前缀
        /// </summary>
        public static string VersionPrefix = "";
        /// <summary>
        /// 进入\退出宽温模式最小温度变化值
        /// </summary>
        public static float AdjustWideTempChangeMinValue = 0.5f;

        public static bool AutoDisableDirect3D = true;
        public static bool EnableContourFusionEffect = true;

        public static readonly float RangeMax = 500.0f;
        public static readonly float RangeMin = -200.0f;
        /// <summary>
        /// Upper bounds of the three bands used by GetWideTempRangeUpper, in ascending order.
        /// </summary>
        public const float MaxTempRange1 = 70f;
        public const float MaxTempRange2 = 150f;
        public const float MaxTempRange3 = 400f;

        public const float DefaultAlarmTempCentigrade = 200.0f;

        public static int ReconnectFailCount = 3;

        /// <summary>
        /// 获取传入的值的温度上限
        /// </summary>
        /// <param name="maxTemp"></param>
        /// <returns></returns>
        public static float GetWideTempRangeUpper(float maxTemp)
        {
            // A value at a band's bound moves up to the next band. For example, 50 gives 70, 70
            // gives 150, 149.9 gives 150, and 150 or 1000 give 400. The first assignment is
            // overwritten in every branch.
            float result = MaxTempRange1;
            if (maxTemp >= MaxTempRange2)
            {
                result = MaxTempRange3;
            }
            else if (maxTemp >= MaxTempRange1)
            {
                result = MaxTempRange2;
            }
            else
            {
                result = MaxTempRange1;
            }
            return result;
        }

        static AppConfig()
        {
            try
            {
                // A missing string key reads as null and falls back to its default like an empty
                // one.
                DeviceIpAddressSegment = !string.IsNullOrWhiteSpace(DeviceIpAddressSegment = ConfigurationManager.AppSettings["DeviceIpAddressSegment"]) ? DeviceIpAddressSegment : "192.168.10.100";
                DeviceSubNetMask = !string.IsNullOrWhiteSpace(DeviceSubNetMask = ConfigurationManager.AppSettings["DeviceSubNetMask"]) ? DeviceSubNetMask : "255.255.255.0";
                Language = !string.IsNullOrWhiteSpace(Language = ConfigurationManager.AppSettings["Language"]) ? Language : "en-US";
                int unit = 0;
                // Any integer parses here and is cast straight to TemperatureUnit.
                TemperatureUnit = int.TryParse(ConfigurationManager.AppSettings["TemperatureUnit"], out unit) ? (TemperatureUnit)unit : TemperatureUnit.centigrade;
                int fps = 0;
                RecordVideoFPS = int.TryParse(ConfigurationManager.AppSettings["RecordVideoFPS"], out fps) ? fps : 9;
                VersionPrefix = !string.IsNullOrWhiteSpace(VersionPrefix = ConfigurationManager.AppSettings["VersionPrefix"]) ? VersionPrefix : "";
                // From here on, the field itself is the out target. A failed parse first sets it
                // to 0 or false, and the ternary then puts back the default; for example, "abc"
                // gives 0 and then 0.5.
                AdjustWideTempChangeMinValue = float.TryParse(ConfigurationManager.AppSettings["AdjustWideTempChangeMinValue"], out AdjustWideTempChangeMinValue) ? AdjustWideTempChangeMinValue : 0.5f;
                ReconnectFailCount = int.TryParse(ConfigurationManager.AppSettings["ReconnectFailCount"], out ReconnectFailCount) ? ReconnectFailCount : 3;

                // This setting is read under the key FristRestartDevice, as spelled here.
                FirstRestartDevice = bool.TryParse(ConfigurationManager.AppSettings["FristRestartDevice"], out FirstRestartDevice) ? FirstRestartDevice : true;
                AutoGain = bool.TryParse(ConfigurationManager.AppSettings["AutoGain"], out AutoGain) ? AutoGain : true;
                EnableFFC = bool.TryParse(ConfigurationManager.AppSettings["EnableFFC"], out EnableFFC) ? EnableFFC : true;
                SecondsBeforeFFC = int.TryParse(ConfigurationManager.AppSettings["SecondsBeforeFFC"], out SecondsBeforeFFC) ? SecondsBeforeFFC : 10;
                FFCDownGainValue = float.TryParse(ConfigurationManager.AppSettings["FFCDownGainValue"], out FFCDownGainValue) ? FFCDownGainValue : 145f;
                FFCUpGainValue = float.TryParse(ConfigurationManager.AppSettings["FFCUpGainValue"], out FFCUpGainValue) ? FFCUpGainValue : 155f;
                int gainMinPointCount = 0;
                // Unlike the fields parsed just above it, this one parses into a local, so the
                // field is written only once.
                FFCGainMinPointCount = int.TryParse(ConfigurationManager.AppSettings["FFCGainMinPointCount"], out gainMinPointCount) ? gainMinPointCount : 20;

                AutoDisableDirect3D = bool.TryParse(ConfigurationManager.AppSettings["AutoDisableDirect3D"], out AutoDisableDirect3D) ? AutoDisableDirect3D : true;
                EnableContourFusionEffect = bool.TryParse(ConfigurationManager.AppSettings["EnableContourFusionEffect"], out EnableContourFusionEffect) ? EnableContourFusionEffect : true;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, and startup goes on with whatever values
                // are set at this point.
                LogHelper.logerror.Error(ex.Message);
            }
        }
    }
}
