/*
 * Toggles an information panel: each button click flips the page between visible and collapsed and
 * swaps the button background between the close and info images, with isVisible holding the
 * current state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PCB_Client
{
    /// <summary>
    /// Interaction logic for LinkedView.xaml
    /// </summary>
    public partial class LinkedView : UserControl
    {
        bool isVisible = false;
        /// <summary>
        /// Pack URIs load the images from the application's resources; a new BitmapImage is built
        /// on every click.
        /// </summary>
        private Uri uriClose = new Uri(@"pack://application:,,,/ShortCam II;component/Image/clos.png", UriKind.Absolute);
        private Uri uriInfo = new Uri(@"pack://application:,,,/ShortCam II;component/Image/info.png", UriKind.Absolute);
        public LinkedView()
        {
            InitializeComponent();
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (!isVisible)
            {
                page.Visibility = Visibility.Visible;
                InfoButton.Background = new ImageBrush(new BitmapImage(uriClose));
                isVisible = true;
            }
            else
            {
                page.Visibility = Visibility.Collapsed;
                InfoButton.Background = new ImageBrush(new BitmapImage(uriInfo));
                isVisible = false;
            }
        }
    }
}
