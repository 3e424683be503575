/*
 * Frame-wide statistics: the extreme temperatures, their positions and a count of points above the
 * threshold.
 */
namespace PCB_Client.Models
{
    /// <summary>
    /// 整帧温度统计：最高最低温及其位置、超过150度的点数
    /// </summary>
    public class TempTotalInfoBO
    {
        public float maxTemp { get; set; }
        public float minTemp { get; set; }
        public double MaxX { get; set; }
        public double MaxY { get; set; }
        public double MinX { get; set; }
        public double MinY { get; set; }
        /// <summary>
        /// Counted points, not a percentage.
        /// </summary>
        public int CountGt150 { get; set; }
    }
}
