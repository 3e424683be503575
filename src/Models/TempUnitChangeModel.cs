/*
 * Message carrying the previous and new temperature unit, matching the from and to arguments of
 * UnitHelper.ConvertValue.
 */
using PCB_Client.Common;

namespace PCB_Client.Models
{
    /// <summary>
    /// 温度单位切换消息
    /// </summary>
    public class TempUnitChangeModel
    {
        public TemperatureUnit OldTempUnit { get; set; }
        public TemperatureUnit NewTempUnit { get; set; }
    }
}
