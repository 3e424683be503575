/*
 * Holds one image's width and height along with its raw RGB byte buffer.
 */
namespace PCB_Client
{
    public class IRImageData
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public byte[] RgbData { get; set; }
    }
}
