using System.Windows;
using System.Windows.Controls;

namespace PCB_Client
{
    /// <summary>
    /// DiagnosisAndContrast.xaml 的交互逻辑：实时画面，对比时右侧并排显示图库中的照片或视频
    /// </summary>
    public partial class DiagnosisAndContrast : UserControl
    {
        public DiagnosisAndContrast()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 0：只显示实时画面；1：实时画面和照片/视频并排
        /// </summary>
        public void UpdateGridLayout(int mode)
        {
            photoColumn.Width = mode == 1 ? new GridLength(1, GridUnitType.Star) : new GridLength(0);
            photoPane.Visibility = mode == 1 ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
