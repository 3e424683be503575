using System;
using System.Windows.Data;

namespace PCB_Client
{
    public class PatternIndexToReverseConverter : IValueConverter
    {
        /// <summary>
        /// Maps 0 to 1 and any other integer to 0. Null or empty input gives 0, and text that is
        /// not an integer gives 0 because index failed TryParse sets index to 0.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || string.IsNullOrEmpty(value.ToString()))
            {
                return 0;
            }

            int index = 0;
            if (int.TryParse(value.ToString(), out index))
            {
                if (index == 0)
                {
                    index = 1;
                }
                else
                {
                    index = 0;
                }
            }
             
            return index;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int index = 0;
            // Only index boxed int is inverted; any other input returns 0.
            if (value != null && value is int)
            {
                if (int.TryParse(value.ToString(), out index))
                {
                    if (index == 0)
                    {
                        index = 1;
                    }
                    else
                    {
                        index = 0;
                    }
                }
            }

            return index;
        }
    }
}
