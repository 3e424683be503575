namespace PCB_Client.Common
{
    /// <summary>
    /// 温度单位；整数值保存在 app.config 的 TemperatureUnit 中
    /// </summary>
    public enum TemperatureUnit
    {
        centigrade = 0,
        fahrenheit = 1,
        kelvin = 2
    }
}
