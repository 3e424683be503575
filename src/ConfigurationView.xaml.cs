/*
 * Settings control code-behind: on becoming visible it fills the storage path, space limit and
 * help text from the MainViewModel DataContext; path and size edits go through ConfigureManage and
 * are read back. User info reloads only when the locator's Main reports a login.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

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
			// Login state comes from the application-wide Locator resource, not from DataContext.
			bool isUserLogin = ((ViewModelLocator)Application.Current.Resources["Locator"]).Main.IsUserLogin;
			if (isUserLogin)
			{
				personalCenter.LoadUserInfo();
			}
		}
		public void PersonLoad()
		{
            this.tabControl.SelectedIndex = 2;
			bool isUserLogin = ((ViewModelLocator)Application.Current.Resources["Locator"]).Main.IsUserLogin;
			if (isUserLogin)
			{
				personalCenter.LoadUserInfo();
			}
		}

		/// <summary>
		/// 显示时读出存储目录、空间上限和当前语言的快捷键说明
		/// </summary>
		private void ConfigurationView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			MainViewModel main = DataContext as MainViewModel;
			// Hiding the control also raises this event, so skip it then, and skip when
			// DataContext is not a MainViewModel.
			if (!IsVisible || main == null)
			{
				return;
			}
			storagePath.Text = main.ConfigureManage.GetDirectoryPath();
			storageSize.Text = main.ConfigureManage.GetSpace().ToString();
			helpText.Text = App.IsChinese() ? ConfigurationViewModel.ChHelp : ConfigurationViewModel.EnHelp;
		}

		private void StorageFolder_Click(object sender, RoutedEventArgs e)
		{
			MainViewModel main = DataContext as MainViewModel;
			var dialog = new FolderBrowserDialog { DirectoryPath = storagePath.Text };
			if (main != null && dialog.ShowDialog(new WindowInteropHelper(Window.GetWindow(this)).Handle) == System.Windows.Forms.DialogResult.OK)
			{
				main.ConfigureManage.SetDirectoryPath(dialog.DirectoryPath);
				// Re-read the stored value so the box shows what ConfigureManage kept.
				storagePath.Text = main.ConfigureManage.GetDirectoryPath();
			}
		}

		private void StorageSize_LostFocus(object sender, RoutedEventArgs e)
		{
			MainViewModel main = DataContext as MainViewModel;
			double size;
			if (main != null && double.TryParse(storageSize.Text, out size))
			{
				main.ConfigureManage.SetSpace(size);
			}
			// Always rewrite the box from the stored value, so unparsable input such as "abc"
			// skips SetSpace and reverts to the previous limit.
			if (main != null)
			{
				storageSize.Text = main.ConfigureManage.GetSpace().ToString();
			}
		}
	}
}
