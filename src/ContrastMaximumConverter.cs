/*
 * A multi-binding converter that returns the fourth bound value as a double, or 0.0 when that
 * value is null. It indexes values up to position five, so the binding must supply at least six
 * values. ConvertBack returns null.
 */
using System;
using System.Globalization;
using System.Windows.Data;


namespace PCB_Client
{
    public class ContrastMaximumConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var isColorConsistency = false;
            if (values[0] != null)
            {
                isColorConsistency = System.Convert.ToBoolean(values[0]);
            }
            var isViewVisible = false;
            if (values[1] != null)
            {
                isViewVisible = System.Convert.ToBoolean(values[1]);
            }
            if (values[2] != null)
            {
                System.Convert.ToBoolean(values[2]);
            }
            // Example: a boxed 12.5 in values[3] converts to 12.5 and is returned. A null there
            // leaves 0.0.
            var visiblePdr = 0.0;
            if (values[3] != null)
            {
                visiblePdr = System.Convert.ToDouble(values[3]);
            }
            if (values[4] != null)
            {
                System.Convert.ToDouble(values[4]);
            }
            if (values[5] != null)
            {
                System.Convert.ToDouble(values[5]);
            }
            if (!isColorConsistency)
            {
                return visiblePdr;
            }
            return visiblePdr;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
