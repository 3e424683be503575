/*
 * Represents one entry of the file list: a local picture or video, a local folder, or a cloud
 * file. Its properties notify bindings through MvvmLight's Set. For folders, LoadChildFilesSync
 * walks the directory to fill Time and Size, and another thread can cut that walk short through
 * StopLoad. CheckFileDeviceType asks the SDK wrapper for the picture's raw data type and sets
 * IsContrastEnable from it. DoubleClick only raises OnFileDoubleClick, so what happens next is up
 * to its subscribers.
 */
using System;
using System.IO;
using System.Windows.Media;
using GalaSoft.MvvmLight;
using PCB_Client.WebService;

namespace PCB_Client.ViewModels
{
    /// <summary>
    /// 文件列表中的一项：本地或云端的图片、视频，或一个文件夹
    /// </summary>
    public class FileViewModel : ViewModelBase
    {
        /// <summary>
        /// The values are explicit: cloudjpg and cloudmp4 are 3 and 4 here, while
        /// FolderViewModel.FolderTypes gives the same names 2 and 3. Casting between the two enums
        /// therefore does not map name to name.
        /// </summary>
        public enum FileType
        {
            jpg = 0,
            mp4 = 1,
            folder = 2,
            cloudjpg = 3,
            cloudmp4 = 4
        }

        private string name;
        private string path;
        private double size;
        private DateTime time;
        private ImageSource thumbNail;
        private bool isSelected;
        private bool isContrastEnable;
        /// <summary>
        /// volatile so that a StopLoad call from another thread is seen by the loop in
        /// LoadChildFilesSync while it runs.
        /// </summary>
        private volatile bool stopLoad;

        public event EventHandler OnFileDoubleClick;

        public FileViewModel()
        {
        }

        public FileViewModel(FileType type, string path)
        {
            FileTp = type;
            Path = path;
            // The name is the last path segment. A path ending in a separator gives an empty name,
            // because the separators are not trimmed here as they are in FolderViewModel.
            Name = System.IO.Path.GetFileName(path);
        }

        public FileType FileTp { get; set; }

        public string Name
        {
            get { return name; }
            set { Set(ref name, value); }
        }

        public string Path
        {
            get { return path; }
            set { Set(ref path, value); }
        }

        /// <summary>
        /// 大小(MB，云端文件为KB)
        /// </summary>
        public double Size
        {
            get { return size; }
            set { Set(ref size, value); }
        }

        public DateTime Time
        {
            get { return time; }
            set { Set(ref time, value); }
        }

        public FolderViewModel Parent { get; set; }

        public ImageSource ThumbNail
        {
            get { return thumbNail; }
            set { Set(ref thumbNail, value); }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set { Set(ref isSelected, value); }
        }

        /// <summary>
        /// 是否能打开对比：本机拍摄的辐射图片或视频
        /// </summary>
        public bool IsContrastEnable
        {
            // Bindings can only read this; CheckFileDeviceType is the one place that sets the
            // field and raises its change.
            get { return isContrastEnable; }
        }

        public ret_data_listFiles_listitem CloudInfo { get; set; }

        public string CloudPath { get; set; }

        /// <summary>
        /// 列表中双击了此项
        /// </summary>
        public void DoubleClick()
        {
            OnFileDoubleClick?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 统计文件夹中图片和视频的总大小和文件夹的时间
        /// </summary>
        public void LoadChildFilesSync()
        {
            // Cleared at the start of each run, so a StopLoad issued before this call has no
            // effect on it.
            stopLoad = false;
            var dir = new DirectoryInfo(Path);
            if (!dir.Exists)
            {
                return;
            }
            // Time is set before the scan, so it is updated even when the scan is stopped early;
            // Size then receives the partial total counted so far.
            Time = dir.CreationTime;
            double total = 0;
            foreach (var file in dir.EnumerateFiles())
            {
                if (stopLoad)
                {
                    break;
                }
                // Only files directly in the folder count, since EnumerateFiles does not descend
                // into subfolders, and the extension test ignores letter case. For example, a
                // 3,145,728-byte .JPG adds 3145728 / 1024 / 1024 = 3.0 MB.
                string ext = file.Extension.ToLower();
                if (ext == ".jpg" || ext == ".mp4")
                {
                    total += file.Length / 1024.0 / 1024.0;
                }
            }
            Size = total;
        }

        /// <summary>
        /// 停止统计文件夹
        /// </summary>
        public void StopLoad()
        {
            stopLoad = true;
        }

        /// <summary>
        /// 图片须为本机拍摄的辐射图片(温度格式)才能对比，视频都可以
        /// </summary>
        public void CheckFileDeviceType()
        {
            // Videos, folders and cloud items pass without asking the SDK. Only a local jpg calls
            // IR_GetRawDataType, and it qualifies only if the result equals
            // EnumRawDataType_TempAndPseudoData.
            isContrastEnable = FileTp != FileType.jpg
                || LCRSdkWapper.IR_GetRawDataType(Path) == (int)EnumRawDataType.EnumRawDataType_TempAndPseudoData;
            RaisePropertyChanged(() => IsContrastEnable);
        }

        /// <summary>
        /// 语言改变后刷新按语言显示的内容(时间格式)
        /// </summary>
        public void ResetLanguage(string tag)
        {
            // Only raises a change for Time, so bindings read it again and reformat the date for
            // the new language.
            RaisePropertyChanged(() => Time);
        }
    }
}
