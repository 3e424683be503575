/*
 * Maps an integer mode to one of three palette bitmaps packed in the application's resources so a
 * binding can show it. Conversion works in one direction only.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace PCB_Client
{
    [ValueConversion(typeof(int), typeof(BitmapImage))]
    public class PaletteModeToImageConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Parses the value's text, so a null value or non-integer text throws here before any
            // image is chosen.
            int mode = int.Parse(value.ToString());            
            // This default is kept for any mode other than 0, 1 and 2, so mode 1 and mode 5 both
            // show 2.bmp.
            string path = "pack://application:,,,/ShortCam II;component/Image/PaletteBmp/2.bmp";
            switch (mode)
            {
                case 0:
                    path = "pack://application:,,,/ShortCam II;component/Image/PaletteBmp/0.bmp";
                    break;
                case 1:
                    path = "pack://application:,,,/ShortCam II;component/Image/PaletteBmp/2.bmp";
                    break;
                case 2:
                    path = "pack://application:,,,/ShortCam II;component/Image/PaletteBmp/3.bmp";
                    break;
            }
            // If the image cannot be created, null is returned and the binding shows no image
            // instead of throwing.
            try
            {
                return new BitmapImage(new Uri(path));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Always returns null, because an image cannot be mapped back to a mode.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
