/*
 * Turns a TreeViewItem into a left margin that grows with its depth, so each nesting level shifts
 * the item right by Indent.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace PCB_Client
{
    public class IndentConverter : IValueConverter
    {
        public double Indent { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double offset = 0;
            UIElement parent = value as TreeViewItem;

            // Walks the visual parents up to the TreeView and adds Indent for each TreeViewItem it
            // passes, so with Indent 19 an item two levels down gets 38. The value must be a
            // TreeViewItem that sits inside a TreeView.
            while (parent.GetType() != typeof(TreeView))
            {
                parent = (UIElement)VisualTreeHelper.GetParent(parent);
                if (parent.GetType() == typeof(TreeViewItem))
                {
                    offset += Indent;
                }
            }

            return new Thickness(offset, 0, 0, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
