/*
 * Carries one frame's dimensions and three separate plane arrays named Y, U and V.
 */
namespace PCB_Client.Models
{
    /// <summary>
    /// 一帧YUV图像数据
    /// </summary>
    public class IrRawDataBO
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public byte[] Y_Data { get; set; }
        public byte[] U_Data { get; set; }
        public byte[] V_Data { get; set; }
    }
}
