/*
 * Walks up from an element to find an ancestor, or the element itself, of type T with a given
 * Name.
 */
using System.Windows;
using System.Windows.Media;

namespace PCB_Client.Helpers
{
    public static class UIControlHeler
    {
        /// <summary>
        /// 沿可视树向上查找名为 name 的 T 类型元素，找不到时返回 null
        /// </summary>
        public static T GetParent<T>(DependencyObject child, string name) where T : FrameworkElement
        {
            while (child != null)
            {
                // The starting object is tested first, so it can be returned itself.
                T element = child as T;
                if (element != null && element.Name == name)
                {
                    return element;
                }
                // VisualTreeHelper accepts only visuals, so other nodes, such as flow-content
                // elements, step up through the logical tree instead.
                child = child is Visual ? VisualTreeHelper.GetParent(child) : LogicalTreeHelper.GetParent(child);
            }
            return null;
        }
    }
}
