/*
 * Browses a media folder for a paged list view. A background task scans the folder into two cached
 * lists: its subfolders, but only for the system default folder, and its top-level .jpg and .mp4
 * files, each list ordered newest first. Pages of 20 entries are then built from those caches into
 * observable collections through the UI dispatcher. RefreshLoad rescans before building, the
 * SimpleLoad overloads rebuild from the caches, and setting CurrentFolderPage triggers SimpleLoad.
 * Create, rename, add and remove edit the caches in place without a rescan, and loadLock keeps one
 * scan or build running at a time. Selection handlers keep the select-all and cancel-all flags in
 * step with which entries are selected.
 */
#region Using Directives

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using PCB_Client.ChildWindow;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Windows.Input;
using System.Drawing;
using System.Drawing.Imaging;

#endregion

namespace PCB_Client.ViewModels
{
    public class MediaViewModel : ViewModelBase
    {
        public event Action<object, EventArgs> OnNotifyFile;

        /// <summary>
        /// Entries shown on the current page: folderVMList holds folder models or a single back
        /// entry, and fileVMList holds folder and file tiles together.
        /// </summary>
        private ObservableCollection<FolderViewModel> folderVMList;
        private ObservableCollection<FileViewModel> fileVMList;

        private int currentTotalFiles;
        private bool pageButtonEnable = true;
        /// <summary>
        /// One scan or page build at a time: they share the cached lists.
        /// </summary>
        private readonly object loadLock = new object();
        private int currentFolderPage = 1;

        private FolderViewModel currentFolder;

        #region 文件管理

        public ObservableCollection<FolderViewModel> FolderVMList { get { return folderVMList; } }
        public ObservableCollection<FileViewModel> FileVMList { get { return fileVMList; } }
        public FileViewModel CurrentFile { get; set; }
        public FolderViewModel CurrentFolder 
        { 
            get { return currentFolder; }
            set 
            { 
                currentFolder = value;
                RaisePropertyChanged(() => CurrentFolder);
            } 
        }

        private RelayCommand selectFolder;
        private bool isShowBackBtn;
        /// <summary>
        /// 选择文件夹
        /// </summary>
        public RelayCommand SelectFolder
        {
            get
            {
                return selectFolder
                    ?? (selectFolder = new RelayCommand(() =>
                    {
                        // The dialog opens at SysDefaultFolderPath. Cancel leaves everything as it
                        // was.
                        FolderBrowserDialog fbd = new FolderBrowserDialog();
                        fbd.DirectoryPath = SysDefaultFolderPath;
                        var result = fbd.ShowDialog(new WindowInteropHelper(App.Current.MainWindow).Handle);
                        if (result == System.Windows.Forms.DialogResult.Cancel)
                            return;

                        // The chosen path becomes DefaultFolderPath, so the back button is hidden
                        // while that folder is shown. SysDefaultFolderPath is unchanged, and
                        // subfolders are listed only for that path.
                        DefaultFolderPath = fbd.DirectoryPath.Trim();
                        CurrentFolder = new FolderViewModel(DefaultFolderPath);
                        RefreshLoad(CurrentFolder);
                    }));
            }
        }

        public string SysDefaultFolderPath
        {
            get { return sysDefaultFolderPath; }
            set 
            { 
                sysDefaultFolderPath = value;
                RaisePropertyChanged(() => SysDefaultFolderPath);
            }
        }
        public string DefaultFolderPath { get; set; }

        public bool IsShowBackBtn
        {
            get { return isShowBackBtn; }
            set 
            { 
                isShowBackBtn = value;
                RaisePropertyChanged(() => IsShowBackBtn);
            }
        }

        private bool addToFolderEnable = false;
        public bool AddToFolderEnable
        {
            get { return addToFolderEnable; }
            set 
            { 
                addToFolderEnable = value;
                RaisePropertyChanged(() => AddToFolderEnable);
            }
        }

        #endregion

        #region 批量操作

        private bool isBatchSelected = false;
        public bool IsBatchSelected
        {
            get
            {
                return isBatchSelected;
            }
            set
            {
                isBatchSelected = value;
                RaisePropertyChanged(() => IsBatchSelected);
            }
        }

        private ICommand selectAllFiles;
        public ICommand SelectAllFiles
        {
            get
            {
                if (selectAllFiles == null)
                    selectAllFiles = new RelayCommand<String>(OnSelectAllFiles);
                return selectAllFiles;
            }
        }

        private bool isAllowBatchSelect = false;
        public bool IsAllowBatchSelect
        {
            get { return isAllowBatchSelect; }
            set 
            {
                isAllowBatchSelect = value;
                RaisePropertyChanged(() => IsAllowBatchSelect);
            }
        }

        private bool isAllowSelectAll = true;
        public bool IsAllowSelectAll
        {
            get { return isAllowSelectAll; }
            set 
            { 
                isAllowSelectAll = value;
                RaisePropertyChanged(() => IsAllowSelectAll);
            }
        }

        private bool isAllowCancelAll = false;
        public bool IsAllowCancelAll
        {
            get { return isAllowCancelAll; }
            set
            {
                isAllowCancelAll = value;
                RaisePropertyChanged(() => IsAllowCancelAll);
            }
        }

        /// <summary>
        /// "select" marks every entry except folder tiles. Any other parameter clears every entry,
        /// folders included.
        /// </summary>
        private void OnSelectAllFiles(String cmd)
        {
            if (cmd == "select")
            {
                IsAllowCancelAll = true;
                IsAllowSelectAll = false;
                for (int i = 0; i < fileVMList.Count; i++)
                {
                    if (fileVMList[i].FileTp == FileViewModel.FileType.folder)
                        continue;
                    fileVMList[i].IsSelected = true;
                }
            }
            else
            {
                IsAllowSelectAll = true;
                IsAllowCancelAll = false;
                for (int i = 0; i < fileVMList.Count; i++)
                {
                    fileVMList[i].IsSelected = false;
                }
            }
        }

        #endregion

        #region 控制

        /// <summary>
        /// Any change to fileVMList, including each add during a page build, clears
        /// IsBatchSelected.
        /// </summary>
        public MediaViewModel()
        {
            folderVMList = new ObservableCollection<FolderViewModel>();
            fileVMList = new ObservableCollection<FileViewModel>();
            fileVMList.CollectionChanged += FileVMList_CollectionChanged;
        }

        /// <summary>
        /// Sets both the default and system default paths, creates the folder if needed, and scans
        /// it. This must run before the load methods, which read CurrentFolder and these paths.
        /// </summary>
        public void Init(string configPath)
        {
            DefaultFolderPath = configPath;
            SysDefaultFolderPath = configPath;
            FolderViewModel tempFolder = new FolderViewModel(configPath);
            if (!Directory.Exists(tempFolder.FolderPath))
            {
                Directory.CreateDirectory(tempFolder.FolderPath);
            }

            RefreshLoad(tempFolder);
        }

        private bool isShowMask = false;
        private bool isShowLoading = false;
        public bool IsShowMask
        {
            get{return isShowMask;}
            set 
            {
                isShowMask = value;
                RaisePropertyChanged(() => IsShowMask);
            }
        }

        public bool IsShowLoading
        {
            get{return isShowLoading;}
            set
            {
                isShowLoading = value;
                RaisePropertyChanged(() => IsShowLoading);
            }
        }

        /// <summary>
        /// Called with no argument, it hides both the mask and the spinner.
        /// </summary>
        private void SetLoadingCircle(bool show = false)
        {
            IsShowLoading = IsShowMask = show;
        }

        /// <summary>
        /// Count of cached folders plus files, which is the total the pager works from. It is set
        /// on the worker thread and raises a change only when the value differs.
        /// </summary>
        public int CurrentTotalFiles
        {
            get { return currentTotalFiles; }
            set 
            {
                if (currentTotalFiles != value)
                {
                    currentTotalFiles = value;
                    this.RaisePropertyChanged("CurrentTotalFiles");
                }
            }
        }

        // 翻页是否可用 false-忙
        public bool PageButtonEnable
        {
            get { return pageButtonEnable; }
            set 
            { 
                pageButtonEnable = value;
                RaisePropertyChanged(() => PageButtonEnable);
            }
        }

        public int CurrentFolderPage
        {
            get {return currentFolderPage;}
            set
            {
                if(currentFolderPage != value)
                {
                    // A new page loads only when paging is idle and the current folder is an
                    // ordinary folder. LoadFoldersAndFiles sets this property while
                    // PageButtonEnable is false, so that assignment just stores the page and does
                    // not start another load.
                    if(PageButtonEnable && CurrentFolder.FolderType == FolderViewModel.FolderTypes.folder)
                    {
                        this.SimpleLoad(value);
                    }
                }
                this.Set("CurrentFolderPage", ref this.currentFolderPage, value);
            }
        }

        /// <summary>
        /// Rescans the folder on disk, then builds the requested page. The file list is cleared and
        /// the batch flags are reset on the calling thread before the worker starts.
        /// </summary>
        public void RefreshLoad(FolderViewModel folder, int page = 1)
        {
            CurrentFolder = folder;
            if(CurrentFolder.FolderPath == DefaultFolderPath)
            {
                IsShowBackBtn = false;
            }
            else
            {
                IsShowBackBtn = true;
            }
            // The back button is shown for any folder other than DefaultFolderPath, and
            // LoadFoldersAndFiles uses that flag to choose between listing subfolders and adding a
            // back entry.
            fileVMList.Clear();
            IsAllowBatchSelect = false;
            IsAllowSelectAll = true;
            IsAllowCancelAll = false;

            SetLoadingCircle(true);

            Task.Factory.StartNew(() =>
            {
                lock (loadLock)
                {
                    LoadFolderAndFileInfos(folder);
                    // Set under the lock straight after the scan, so the total always matches the
                    // caches the page is built from.
                    CurrentTotalFiles = _rootFolderInfoList.Count + _fileInfoList.Count;

                    LoadFoldersAndFiles(page);
                }
            }).ContinueWith(LoadFailed, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Rebuilds the given page from the cached lists without reading the disk again, so it
        /// reflects edits made through AddFile, AddFolder, RemoveFile and RenameFolder.
        /// </summary>
        public void SimpleLoad(int page = 1)
        {
            if (CurrentFolder.FolderPath == DefaultFolderPath)
            {
                IsShowBackBtn = false;
            }
            else
            {
                IsShowBackBtn = true;
            }
            fileVMList.Clear();
            IsAllowBatchSelect = false;
            IsAllowSelectAll = true;
            IsAllowCancelAll = false;

            SetLoadingCircle(true);

            Task.Factory.StartNew(() =>
            {
                lock (loadLock)
                {
                    CurrentTotalFiles = _rootFolderInfoList.Count + _fileInfoList.Count;
                    LoadFoldersAndFiles(page);
                }
            }).ContinueWith(LoadFailed, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Same as SimpleLoad(int), but rebuilds whatever page CurrentFolderPage already holds.
        /// </summary>
        public void SimpleLoad()
        {
            if (CurrentFolder.FolderPath == DefaultFolderPath)
            {
                IsShowBackBtn = false;
            }
            else
            {
                IsShowBackBtn = true;
            }
            fileVMList.Clear();
            IsAllowBatchSelect = false;
            IsAllowSelectAll = true;
            IsAllowCancelAll = false;

            SetLoadingCircle(true);

            Task.Factory.StartNew(() =>
            {
                lock (loadLock)
                {
                    CurrentTotalFiles = _rootFolderInfoList.Count + _fileInfoList.Count;
                    LoadFoldersAndFiles(CurrentFolderPage);
                }
            }).ContinueWith(LoadFailed, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// A scan or page build that threw: the error is logged, and the overlay and paging are
        /// given back so another page or folder can be chosen.
        /// </summary>
        private void LoadFailed(Task load)
        {
            LogHelper.WriteLog("MediaViewModel.cs-Load:", load.Exception);
            SetLoadingCircle();
            PageButtonEnable = true;
        }

        /// <summary>
        /// Caches filled by LoadFolderAndFileInfos and read by every page build. They are ordered
        /// newest first by creation time.
        /// </summary>
        public List<DirectoryInfo> _rootFolderInfoList = new List<DirectoryInfo>();
        public List<FileInfo> _fileInfoList = new List<FileInfo>();
        public string nameLike_Local = ""; //记录搜索字段

        /// <summary>
        /// 加载文件夹和文件的信息
        /// 不读取每个文件的信息，保证快速加载
        /// </summary>
        /// <param name="folder"></param>
        private void LoadFolderAndFileInfos(FolderViewModel folder)
        {
            // Both caches are emptied first, so a folder that no longer exists leaves an empty
            // listing.
            _fileInfoList.Clear();
            _rootFolderInfoList.Clear();

            DirectoryInfo dir = new DirectoryInfo(folder.FolderPath);
            if (!dir.Exists)
                return;

            // 根目录下所有文件夹
            if (folder.FolderPath == SysDefaultFolderPath)
            {
                DirectoryInfo[] folders = dir.GetDirectories();
                folders = folders.OrderByDescending(p => p.CreationTime).ToArray();
                for (int i = 0; i < folders.Length; i++)
                {
                    // 跳过隐藏文件
                    if ((folders[i].Attributes & FileAttributes.Hidden) == FileAttributes.Hidden || (folders[i].Attributes & FileAttributes.System) == FileAttributes.System)
                        continue;
                    _rootFolderInfoList.Add(folders[i]);
                }
            }

            // 获取所有图片
            FileInfo[] jpgfiles = dir.GetFiles("*.jpg", SearchOption.TopDirectoryOnly);
            FileInfo[] mp4files = dir.GetFiles("*.mp4", SearchOption.TopDirectoryOnly);
            _fileInfoList.AddRange(jpgfiles);
            _fileInfoList.AddRange(mp4files);

            // The .jpg and .mp4 files are merged and then sorted together. OrderByDescending is
            // stable, so on equal creation times a jpg stays ahead of an mp4.
            _fileInfoList = _fileInfoList.OrderByDescending(f => f.CreationTime).ToList(); 
        }

        /// <summary>
        /// 加载文件夹和文件到ObservableCollection
        /// </summary>
        /// <param name="curpage"></param>
        private void LoadFoldersAndFiles(int curpage)
        {
            // Guards against starting a second page load while one is still building. Loads run
            // one at a time under loadLock, and the flag changes on the UI thread before the
            // worker goes on, so the next load sees it.
            if (!PageButtonEnable) return;

            Application.Current.Dispatcher?.Invoke(new Action(() =>
            {
                PageButtonEnable = false;
            }), null);

            // Pages count folders first and then files. With 25 cached folders and page 2, the
            // range is 20 to 40: folders 20 to 24 are listed, and the file range becomes 0 to 15
            // after 25 is subtracted below.
            int startIndex = (curpage - 1) * _pageSize;
            int endIndex = curpage * _pageSize;

            Application.Current.Dispatcher?.Invoke(new Action(() =>
            {
                folderVMList.Clear();
            }), null);

            // 前面的页码才添加 .. 
            if (!IsShowBackBtn)
            {
                // 加载文件夹信息
                if (new DirectoryInfo(CurrentFolder.FolderPath).Exists)
                {
                    for (int i = startIndex; i < endIndex; i++)
                    {
                        // Stops when the page runs past the end of the folder cache.
                        if (i >= _rootFolderInfoList.Count) break;

                        DirectoryInfo dir = _rootFolderInfoList[i];
                        if (!dir.Exists)
                        {
                            // A folder removed from disk is dropped from the cache, and i is
                            // stepped back so the folder that moves into this index is not
                            // skipped.
                            _rootFolderInfoList.Remove(dir);
                            i--;
                            continue;
                        }

                        // 跳过隐藏文件
                        if ((dir.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden ||
                            (dir.Attributes & FileAttributes.System) == FileAttributes.System)
                            continue;

                        FolderViewModel fvm = new FolderViewModel(dir.FullName);
                        // Parent is set so the folder's own page can build its back entry from it.
                        fvm.Parent = CurrentFolder;
                        fvm.OnFolderDoubleClick += Fvm_OnFolderDoubleClick;
                        FileViewModel filevm = new FileViewModel(FileViewModel.FileType.folder, dir.FullName);
                        filevm.Parent = CurrentFolder;
                        filevm.LoadChildFilesSync();
                        filevm.OnFileDoubleClick += Fvm_OnFolderDoubleClick;
                        filevm.PropertyChanged += Filevm_PropertyChanged;
                        Application.Current.Dispatcher?.Invoke(new Action(() =>
                        {
                            fileVMList.Add(filevm);
                            folderVMList.Add(fvm);
                        }), null);
                    }
                }
            }
            else // 添加返回按钮
            {
                // In a subfolder, the page holds one back entry pointing at the parent, relabelled
                // with the RootFolderStr resource. This relies on CurrentFolder.Parent being set.
                FolderViewModel fvm = new FolderViewModel(CurrentFolder.Parent.FolderPath);
                fvm.FolderName = App.GetDynamicString("RootFolderStr");
                fvm.OnFolderDoubleClick += Fvm_OnFolderDoubleClick;
                Application.Current.Dispatcher?.Invoke(new Action(() =>
                {
                    folderVMList.Add(fvm);
                }), null);
            }

            // Moves the page range into file-cache indexes by subtracting the folder count and
            // clamping at 0. With 25 folders, page 1 (0 to 20) becomes 0 to 0, so no files are
            // shown on that page.
            startIndex = startIndex - _rootFolderInfoList.Count;
            if (startIndex < 0)
                startIndex = 0;

            endIndex = endIndex - _rootFolderInfoList.Count;
            if (endIndex < 0)
                endIndex = 0;

            LoadFolderFiles(startIndex, endIndex);
            // PageButtonEnable is still false here, so the setter does not start another load.
            CurrentFolderPage = curpage;

            Application.Current.Dispatcher?.Invoke(new Action(() =>
            {
                AddToFolderEnable = folderVMList.Count > 0;
                PageButtonEnable = true;
            }), null);

            // Runs on the worker thread, after paging is enabled again.
            SetLoadingCircle();

        }

        /// <summary>
        /// Only the caches change: folders are matched by path in the folder cache and files in the
        /// file cache. The shown collections keep their entries until a page is rebuilt.
        /// </summary>
        public void RemoveFile(List<FileViewModel> files)
        {
            if (files != null)
            {
                for (int i = 0; i < files.Count; i++)
                {
                    var f = files[i];

                    if (f.FileTp == FileViewModel.FileType.folder)
                    {
                        _rootFolderInfoList.RemoveAll(p => p.FullName == f.Path);
                    }
                    else
                    {
                        _fileInfoList.RemoveAll(p => p.FullName == f.Path);
                    }
                }
            }
        }

        public void AddFolder(string path)
        {
            // Inserting at index 0 keeps the newest-first order the scan produces.
            _rootFolderInfoList.Insert(0, new DirectoryInfo(path));
        }

        public void AddFile(string fullname)
        {
            _fileInfoList.Insert(0, new FileInfo(fullname));
        }

        public void ModifyFolder()
        {

        }

        private void FileVMList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            IsBatchSelected = false;
        }

        /// <summary>
        /// count includes selected folder tiles, while allCount and fileCount cover files only.
        /// With 5 files and 2 selected, select-all stays offered; with all 5 selected, cancel-all
        /// is offered instead. With no files and a folder selected, both counts are 0 and
        /// cancel-all is offered.
        /// </summary>
        private void Filevm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsSelected")
            {
                int count = fileVMList.Where(p => p.IsSelected == true).Count();
                int allCount = fileVMList.Where(p => p.FileTp != FileViewModel.FileType.folder).Count();
                int fileCount = fileVMList.Where(p => p.IsSelected == true && p.FileTp != FileViewModel.FileType.folder).Count();

                if (count > 0)
                {
                    IsBatchSelected = true;
                    if (fileCount < allCount)
                    {
                        IsAllowSelectAll = true;
                        IsAllowCancelAll = false;
                    }
                    else if(fileCount == allCount)
                    {
                        IsAllowSelectAll = false;
                        IsAllowCancelAll = true;
                    }
                }
                else
                {
                    IsBatchSelected = false;
                    IsAllowSelectAll = true;
                    IsAllowCancelAll = false;
                }
            }
        }

        // 文件夹双击事件
        private void Fvm_OnFolderDoubleClick(object sender, EventArgs e)
        {
            if (OnNotifyFile != null)
                OnNotifyFile(sender, e);
        }

        /// <summary>
        /// 加载文件夹下的文件
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="endIndex"></param>
        private void LoadFolderFiles(int startIndex, int endIndex)
        {
            CurrentFolder.FileCounts = 0;
            CurrentFolder.FolderSize = 0;
            for (int i = startIndex; i < endIndex; i++)
            {
                // Stops at the end of the file cache, which can shrink during the loop as missing
                // files are removed.
                if (i > _fileInfoList.Count - 1) break;

                FileInfo file = _fileInfoList[i];
                if (!file.Exists)
                {
                    // A file deleted on disk is dropped from the cache. i is stepped back so that the
                    // next file, which moves into this index, is not skipped.
                    _fileInfoList.Remove(file);
                    i--;
                    continue;
                }

                // Only .jpg and .mp4 files reach the cache, so any other extension is taken as
                // mp4. The comparison ignores case.
                FileViewModel.FileType filetype = file.Extension.ToUpper() == ".JPG" ? FileViewModel.FileType.jpg : FileViewModel.FileType.mp4;
                var fvm = new FileViewModel(filetype, file.FullName);
                // Bytes are converted to megabytes, so 3,145,728 bytes gives 3.0.
                fvm.Size = file.Length / 1024.0 / 1024.0; // MB
                fvm.Time = file.CreationTime;
                fvm.Parent = CurrentFolder;
                fvm.OnFileDoubleClick += Fvm_OnFileDoubleClick;
                fvm.PropertyChanged += Filevm_PropertyChanged;
                // The shell thumbnail, 100 by 75, is re-encoded as PNG into memory so WPF can
                // build a BitmapFrame, which it can use after the GDI+ bitmap is disposed.
                using(Bitmap bmp = WindowsThumbnailProvider.GetThumbnail(file.FullName, 100, 75, ThumbnailOptions.None))
                {
                    MemoryStream stream = new MemoryStream();
                    bmp.Save(stream, ImageFormat.Png);
                    stream.Seek(0, SeekOrigin.Begin);
                    BitmapFrame bf = BitmapFrame.Create(stream);
                    fvm.ThumbNail = bf;
                }

                // Adds to the count and size of the page being built, which start at 0.
                CurrentFolder.FileCounts++;
                CurrentFolder.FolderSize += fvm.Size;

                App.Current.Dispatcher.Invoke(new Action(() =>
                {
                    fileVMList.Add(fvm);
                    // The batch-select option becomes available once at least one file is on the
                    // page.
                    IsAllowBatchSelect = true;
                }));
            }
        }

        /// <summary>
        /// Copies, from the slice of jpgfiles starting at startNum and running for size entries,
        /// the paths that LCRSdkWapper reports as temperature-and-pseudo data. Null entries are
        /// skipped, and the loop stops at the end of the array.
        /// </summary>
        private void StartFilterJpg(int startNum, int size, string[] jpgfiles, List<string> files)
        {
            int endNum = startNum + size;
            for (int i = startNum; i < endNum; i++)
            {
                if (i > jpgfiles.Length - 1) break;
                if (jpgfiles[i] == null || LCRSdkWapper.IR_GetRawDataType(jpgfiles[i]) != (int)EnumRawDataType.EnumRawDataType_TempAndPseudoData)
                    continue;
                files.Add(jpgfiles[i]);
            }
        }

        /// <summary>
        /// Entries per page, counting folders and files together.
        /// </summary>
        private readonly int _pageSize = 20;

        private void Fvm_OnFileDoubleClick(object sender, EventArgs e)
        {
        }
        #endregion

        #region 子窗口接口

        /// <summary>
        /// 新建文件夹
        /// </summary>
        /// <param name="folderName"></param>
        public void CreateNewDir(string folderName)
        {
            // Creates the folder, then adds it to the front of both shown lists and the folder
            // cache, so the current page can hold one more entry than _pageSize until it is
            // rebuilt. If the folder already exists, nothing is added.
            string newFolder = currentFolder.FolderPath + @"\" + folderName;
            if (!Directory.Exists(newFolder))
            {
                Directory.CreateDirectory(newFolder);
                var dir = new DirectoryInfo(newFolder);

                FileViewModel fvm = new FileViewModel(FileViewModel.FileType.folder, dir.FullName);
                fvm.Time = dir.CreationTime;
                fvm.Parent = currentFolder;
                fvm.OnFileDoubleClick += Fvm_OnFolderDoubleClick;
                var folderVM = new FolderViewModel(dir.FullName);
                folderVM.Parent = currentFolder;
                folderVM.OnFolderDoubleClick += Fvm_OnFolderDoubleClick;

                App.Current.Dispatcher.Invoke(new Action(() =>
                {
                    fileVMList.Insert(0, fvm);
                    folderVMList.Insert(0, folderVM);
                }));

                // 新建的文件夹添加到根目录最前面
                AddFolder(fvm.Path);
            }

            AddToFolderEnable = folderVMList.Count > 0;
        }

        /// <summary>
        /// 重命名文件夹
        /// </summary>
        /// <param name="folderName"></param>
        /// <param name="fvm"></param>
        public void RenameFolder(string folderName, FileViewModel fvm)
        {
            if (fvm != null)
            {
                // Replaces the last path segment. For example, "D:\Media\A" renamed to "B" becomes
                // "D:\Media\B".
                int last = fvm.Path.LastIndexOf('\\');
                string newFolder = fvm.Path.Substring(0, last + 1) + folderName;

                Microsoft.VisualBasic.FileSystem.Rename(fvm.Path, newFolder);

                // 修改根目录数据
                int index = _rootFolderInfoList.FindIndex(p => p.FullName == fvm.Path);
                // The cache entry is replaced at the same index so the page order does not change.
                if (index >= 0)
                {
                    _rootFolderInfoList.RemoveAt(index);
                    _rootFolderInfoList.Insert(index, new DirectoryInfo(newFolder));
                }

                // The matching folder entry must be found by the old path before fvm.Path is
                // updated on the next lines.
                var f = folderVMList.Where(p => p.FolderPath == fvm.Path).FirstOrDefault();
                fvm.Name = folderName;
                fvm.Path = newFolder;

                f.FolderName = folderName;
                f.FolderPath = fvm.Path;
            }

        }

        public void BackFolder()
        {
            if (CurrentFolder != null && CurrentFolder.Parent != null)
            {
                // Going back rescans the parent and opens its first page.
                RefreshLoad(CurrentFolder.Parent);
            }
        }

        public void FileDoubleClick(FileViewModel file)
        {
            if (file != null && file.FileTp == FileViewModel.FileType.folder)
            {
                // A folder tile opens the folder entry with the same path. A file is checked
                // first, and is passed on through OnNotifyFile only when IsContrastEnable comes
                // out true; otherwise a message is shown.
                file.StopLoad();
                FolderViewModel fvm = folderVMList.Where(p => p.FolderPath == file.Path).FirstOrDefault();
                if (fvm != null)
                {
                    RefreshLoad(fvm);
                }
            }
            else if (file != null)
            {
                file.CheckFileDeviceType();
                if (file.IsContrastEnable)
                {
                    if (OnNotifyFile != null)
                        OnNotifyFile(file, new EventArgs());
                }
                else
                {
                    StringWindow.Show(App.GetDynamicString("JpgFormatNoContrast"));
                }
            }
        }


        public void CancelCheckState()
        {
            for (int i = 0; i < fileVMList.Count; i++)
            {
                fileVMList[i].IsSelected = false;
            }
        }

        public void ResetLanguage(string tag)
        {
            for (int i = 0; i < fileVMList.Count; i++)
            {
                fileVMList[i].ResetLanguage(tag);
            }
            // In a subfolder, folderVMList holds only the back entry, so its label is reloaded for
            // the new language.
            if(IsShowBackBtn)
            {
                for(int i = 0; i < folderVMList.Count; i++)
                {
                    folderVMList[i].FolderName = App.GetDynamicString("RootFolderStr");
                }
            }
        }

        private string sysDefaultFolderPath;
        #endregion

    }

}
