/*
 * A modal WPF folder picker that can sit under a Win32 owner window and reports back through the
 * WinForms DialogResult type. ShowDialog(IntPtr) sets the owner, seeds the view from DirectoryPath
 * or the application folder, and blocks until the dialog closes. The path box is the single
 * working value: tree selection, the Up button and Enter all write or read it. ShowFolder rebuilds
 * the tree with one root node for the path shown. OK copies the box into DirectoryPath only when
 * that folder exists.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace PCB_Client
{
    /// <summary>
    /// 选择文件夹的对话框：路径框和当前文件夹下的目录树
    /// </summary>
    public partial class FolderBrowserDialog : Window
    {
        public FolderBrowserDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 选中的文件夹；打开对话框前设置则从该文件夹开始
        /// </summary>
        public string DirectoryPath { get; set; }

        /// <summary>
        /// 以 owner 窗口句柄为父窗口模态显示
        /// </summary>
        public System.Windows.Forms.DialogResult ShowDialog(IntPtr owner)
        {
            new WindowInteropHelper(this).Owner = owner;
            // Directory.Exists returns false for null, empty or missing paths, so an unset
            // DirectoryPath starts the browser in the application folder.
            ShowFolder(Directory.Exists(DirectoryPath) ? DirectoryPath : AppDomain.CurrentDomain.BaseDirectory);
            // WPF ShowDialog returns bool?, and both null and false map to Cancel, so only
            // OkButton_Click setting DialogResult = true yields OK.
            return ShowDialog() == true ? System.Windows.Forms.DialogResult.OK : System.Windows.Forms.DialogResult.Cancel;
        }

        private void ShowFolder(string path)
        {
            // Drive roots such as C:\ (length 3) keep their backslash, because C: alone means the
            // drive's current directory; C:\Data\ becomes C:\Data.
            if (path.Length > 3)
            {
                path = path.TrimEnd('\\');
            }
            pathBox.Text = path;
            // The tree always has exactly one root, the shown folder, with a null parent.
            folderTree.ItemsSource = new[] { new NodedFolderViewModel(path, null) };
        }

        private void UpButton_Click(object sender, RoutedEventArgs e)
        {
            // GetParent returns null at a drive root, so Up does nothing there.
            DirectoryInfo parent = Directory.GetParent(pathBox.Text);
            if (parent != null)
            {
                ShowFolder(parent.FullName);
            }
        }

        private void PathBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter on a path that does not exist is left unhandled and leaves the tree unchanged.
            if (e.Key == Key.Enter && Directory.Exists(pathBox.Text))
            {
                ShowFolder(pathBox.Text);
                e.Handled = true;
            }
        }

        private void FolderTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var folder = e.NewValue as NodedFolderViewModel;
            if (folder != null)
            {
                pathBox.Text = folder.FolderPath;
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // If the folder does not exist, the dialog stays open and DirectoryPath keeps its
            // previous value.
            if (Directory.Exists(pathBox.Text))
            {
                DirectoryPath = pathBox.Text;
                DialogResult = true;
            }
        }
    }
}
