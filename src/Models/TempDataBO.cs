/*
 * One frame of temperatures as a flat array sized by Width and Height, plus separate display image
 * dimensions.
 */
namespace PCB_Client.Models
{
    /// <summary>
    /// 一帧温度矩阵
    /// </summary>
    public class TempDataBO
    {
        public uint Width { get; set; }
        public uint Height { get; set; }
        public double ImgWidth { get; set; }
        public double ImgHeight { get; set; }
        public float[] T_Data { get; set; }
    }
}
