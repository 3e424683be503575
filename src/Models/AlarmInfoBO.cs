/*
 * Holds whether the temperature alarm is on and its threshold value.
 */
namespace PCB_Client.Models
{
    /// <summary>
    /// 报警设置
    /// </summary>
    public class AlarmInfoBO
    {
        public bool EnableAlarm { get; set; }
        public float AlarmTemperature { get; set; }
    }
}
