/*
 * Code-behind for the notice view that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace PCB_Client
{
    /// <summary>
    /// NotifyView.xaml 的交互逻辑：显示服务器通知的网页
    /// </summary>
    public partial class NotifyView : UserControl
    {
        public NotifyView()
        {
            InitializeComponent();
        }
    }
}
