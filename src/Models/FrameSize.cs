/*
 * Width and height of a frame; RealTimePhotoView uses Width to scale zoom coordinates.
 */
namespace PCB_Client.Models
{
    /// <summary>
    /// 图像尺寸
    /// </summary>
    public class FrameSize
    {
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
