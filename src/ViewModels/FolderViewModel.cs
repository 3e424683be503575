/*
 * Bindable folder entry of the file list, either a local folder or a cloud picture or video
 * directory; its properties notify through MvvmLight's Set. The only logic is deriving the name
 * from the path. Type, size, count and parent are simply stored.
 */
using System;
using System.IO;
using GalaSoft.MvvmLight;

namespace PCB_Client.ViewModels
{
    /// <summary>
    /// 文件列表的文件夹：本地文件夹或云端的图片、视频目录
    /// </summary>
    public class FolderViewModel : ViewModelBase
    {
        /// <summary>
        /// 本地的类型小于2，云端的类型不小于2
        /// </summary>
        public enum FolderTypes
        {
            folder = 0,
            cloudjpg = 2,
            cloudmp4 = 3
        }

        private string folderName;
        private string folderPath;
        private double folderSize;
        private int fileCounts;

        public event EventHandler OnFolderDoubleClick;

        public FolderViewModel()
        {
        }

        public FolderViewModel(string folderPath)
        {
            FolderPath = folderPath;
            // Trailing separators are trimmed first, so D:\Pics\ gives Pics rather than an empty
            // name. A drive root such as D:\ still gives an empty name. A null path throws at
            // TrimEnd after FolderPath has already been set.
            FolderName = Path.GetFileName(folderPath.TrimEnd('\\', '/'));
        }

        public FolderTypes FolderType { get; set; }

        public string FolderName
        {
            get { return folderName; }
            set { Set(ref folderName, value); }
        }

        public string FolderPath
        {
            get { return folderPath; }
            set { Set(ref folderPath, value); }
        }

        /// <summary>
        /// 已列出文件的总大小(MB)
        /// </summary>
        public double FolderSize
        {
            get { return folderSize; }
            set { Set(ref folderSize, value); }
        }

        public int FileCounts
        {
            get { return fileCounts; }
            set { Set(ref fileCounts, value); }
        }

        public FolderViewModel Parent { get; set; }
    }
}
