using System.Windows.Media;
using PCB.UI;

namespace PCB_Client
{
    /// <summary>
    /// 等温线信息
    /// </summary>
    public class IsothermInfo
    {
        /// <summary>
        /// 等温线类型
        /// </summary>
        public IsothermType IsothermType
        {
            get;
            set;
        }

        /// <summary>
        /// 高温阈值
        /// </summary>
        public float HighTempThres
        {
            // Stored as given; nothing in this class checks that the high threshold stays above
            // the low one, so any code reading the pair cannot rely on that order.
            get;
            set;
        }

        /// <summary>
        /// 低温阈值
        /// </summary>
        public float LowTempThres
        {
            get;
            set;
        }

        /// <summary>
        /// 等温线颜色
        /// </summary>
        public Color? Color
        {
            // Nullable, so null is a separate state from any real colour, including black or
            // transparent.
            get;
            set;
        }
    }
}
