using System;
using System.Windows.Data;

namespace PCB_Client
{
    public class PatternIndexToReverseConverter : IValueConverter
    {
        /// <summary>
        /// Maps 0 to 1 and any other integer to 0. Null or empty input gives 0, and text that is
        /// not an integer gives 0 because a failed TryParse sets a to 0.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || string.IsNullOrEmpty(value.ToString()))
            {
                return 0;
            }

            int a = 0;
            if (int.TryParse(value.ToString(), out a))
            {
                if (a == 0)
                {
                    a = 1;
                }
                else
                {
                    a = 0;
                }
            }
             
            return a;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int a = 0;
            // Only a boxed int is inverted; any other input returns 0.
            if (value != null && value is int)
            {
                if (int.TryParse(value.ToString(), out a))
                {
                    if (a == 0)
                    {
                        a = 1;
                    }
                    else
                    {
                        a = 0;
                    }
                }
            }

            return a;
        }
    }
}
