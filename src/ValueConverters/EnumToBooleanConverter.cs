/*
 * Converts between an enum-typed binding source and a boolean target, matching against the
 * converter parameter. Convert is true only for an equal value. ConvertBack writes the parameter
 * back only on true and leaves the source alone otherwise.
 */
using System;
using System.Windows.Data;

namespace PCB_Client.ValueConverters
{
    public class EnumToBooleanConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter,
                System.Globalization.CultureInfo culture)
        {
            // Equals follows the value's own type, so the parameter must be the same enum type to
            // match.
            return value != null && value.Equals(parameter);
        }

        public object ConvertBack(object value, Type targetType,
                        object parameter, System.Globalization.CultureInfo culture)
        {
            // Returning Binding.DoNothing on false or null keeps the source unchanged when the
            // target is cleared.
            if (value == null || !value.Equals(true))
            {
                return Binding.DoNothing;
            }

            return parameter;
        }
    }
}
