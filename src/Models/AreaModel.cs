/*
 * A named, indexed rectangle stored by its four edges and serialized to JSON by AreasJsonHelper.
 */
namespace PCB_Client.Models
{
    /// <summary>
    /// 保存到文件的测温区域
    /// </summary>
    public class AreaModel
    {
        public int Index { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Stores edges rather than a width and height.
        /// </summary>
        public double Left { get; set; }
        public double Right { get; set; }
        public double Top { get; set; }
        public double Bottom { get; set; }
    }
}
