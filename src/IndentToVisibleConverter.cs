/*
 * Shows an element only for top-level TreeViewItems and collapses it for nested ones, using the
 * same depth walk as IndentConverter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace PCB_Client
{
    public class IndentToVisibleConverter : IValueConverter
    {
        public double Indent { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double offset = 0;
            UIElement parent = value as TreeViewItem;

            // Only whether offset ends at zero matters here, not its size.
            while (parent.GetType() != typeof(TreeView))
            {
                parent = (UIElement)VisualTreeHelper.GetParent(parent);
                if (parent.GetType() == typeof(TreeViewItem))
                {
                    offset += Indent;
                }
            }

            // Offset stays 0 only when there is no TreeViewItem ancestor, or when Indent is 0, in
            // which case every item is Visible.
            if (offset == 0)
            {
                return Visibility.Visible;
            }

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
