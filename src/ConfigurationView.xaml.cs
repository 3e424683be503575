using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PCB_Client
{
	/// <summary>
	/// ConfigurationView.xaml 的交互逻辑
	/// </summary>
	public partial class ConfigurationView : UserControl
	{
		public ConfigurationView()
		{
			this.InitializeComponent();
		}
		private void TabItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// Needs an application resource "Locator" of type ViewModelLocator, or this line
			// throws.
			bool isUserLogin = ((ViewModelLocator)Application.Current.Resources["Locator"]).Main.IsUserLogin;
		}
		public void PersonLoad()
		{
            // Zero-based, so 2 selects the third, personal tab; reordering tabs changes which one
            // opens.
            this.tabControl.SelectedIndex = 2;
			bool isUserLogin = ((ViewModelLocator)Application.Current.Resources["Locator"]).Main.IsUserLogin;
		}
	}
}
