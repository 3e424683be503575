/*
 * Converts temperatures between Celsius, Fahrenheit and Kelvin, always passing through Celsius.
 * The float version and both argument-order ConvertValueTo variants delegate to the double
 * ConvertValue.
 */
using PCB_Client.Common;

namespace PCB_Client.Helpers
{
    /// <summary>
    /// 温度单位换算
    /// </summary>
    public static class UnitHelper
    {
        public static double ConvertValue(double value, TemperatureUnit from, TemperatureUnit to)
        {
            if (from == to)
            {
                return value;
            }
            // 先换算成摄氏度
            double c = value;
            // Any source unit other than fahrenheit or kelvin is treated as already Celsius.
            if (from == TemperatureUnit.fahrenheit)
            {
                // Example: 212 °F gives (212-32)*5/9 = 100 °C, which converts onward to 373.15 K.
                c = (value - 32) * 5 / 9;
            }
            else if (from == TemperatureUnit.kelvin)
            {
                c = value - 273.15;
            }

            if (to == TemperatureUnit.fahrenheit)
            {
                // Example: 100 °C gives 100*9/5+32 = 212 °F.
                return c * 9 / 5 + 32;
            }
            if (to == TemperatureUnit.kelvin)
            {
                return c + 273.15;
            }
            return c;
        }

        public static float ConvertValue(float value, TemperatureUnit from, TemperatureUnit to)
        {
            // The conversion is computed in double and narrowed once at the end.
            return (float)ConvertValue((double)value, from, to);
        }

        /// <summary>
        /// Same conversion with the value as the last argument.
        /// </summary>
        public static float ConvertValueTo(TemperatureUnit from, TemperatureUnit to, float value)
        {
            return ConvertValue(value, from, to);
        }

        public static double ConvertValueTo(TemperatureUnit from, TemperatureUnit to, double value)
        {
            return ConvertValue(value, from, to);
        }
    }
}
