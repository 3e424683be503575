/*
 * Runs a background thread that, about once a minute, checks free space on the drive holding a
 * media folder and deletes old files when space runs low. When free space is under a threshold, it
 * removes every .jpg and .mp4 file from the calendar day of the oldest such file in the folder
 * tree. Start or StartOnSpareDrive reads the threshold and folder from the first StorageSetting
 * element of ConfigureFile.xml, measures the disk's total size, and starts the thread. The loop
 * checks an exit flag under cancelLock each second, and Stop sets that flag and joins the thread.
 * SetDirectoryPath and SetSpace change the folder and threshold under setLock while the thread
 * runs.
 */
using PCB_Client.Helpers;
using System;
using System.Linq;
using System.Threading;
using System.IO;
using System.Diagnostics;
using System.Xml.Linq;

namespace PCB_Client
{
    /// <summary>
    /// 覆盖策略
    /// </summary>
    public class CoveragePlanThread
    {
        /// <summary>
        /// Created once in the constructor, and started only while still Unstarted, so a second
        /// Start or StartOnSpareDrive call does nothing.
        /// </summary>
        private Thread workerThread;
        /// <summary>
        /// Measures the time since the last disk check; the loop wakes every second but acts only
        /// after more than 60000 ms have passed.
        /// </summary>
        Stopwatch coverTimer = new Stopwatch();
        /// <summary>
        /// Read by the worker and set by Stop, always under cancelLock.
        /// </summary>
        private bool isExitFlag;
        object cancelLock = new object();
        object setLock = new object();
        /// <summary>
        /// Root of the tree that is scanned and pruned; its path root names the drive whose free
        /// space is checked.
        /// </summary>
        string dirPath = string.Empty;
        /// <summary>
        /// Deletion threshold, compared with free space after that is scaled by 1024; 5 * 1000 when
        /// no configuration file exists.
        /// </summary>
        double space;
        /// <summary>
        /// Disk size scaled by 1024, measured when the thread starts; deletion is skipped unless it
        /// exceeds space, so a threshold as large as the disk never deletes anything.
        /// </summary>
        double totalspace;
        
        public CoveragePlanThread()
        {
            workerThread = new Thread(ThreadProc);
        }

        public string DirPath
        {
            get
            {
                return dirPath;
            }
        }

        public double Space
        {
            get { return space; }
        }

        public double DiskTotalSpace
        {
            get { return totalspace; }
        }
        

        /// <summary>
        /// 得到文件的创建时间
        /// </summary>
        /// <param name="strPath"></param>
        /// <returns></returns>
        private DateTime findFileCreationTime(string strPath)
        {
            // Returns the earliest creation time of any .jpg or .mp4 file here or in any
            // subfolder, with extensions lowercased before comparing; DateTime.MaxValue means none
            // was found, and is also returned for a missing folder or on any exception.
            DateTime result = DateTime.MaxValue;
            if (!Directory.Exists(strPath))
                return result;

            try
            {
                DirectoryInfo TheFolder = new DirectoryInfo(strPath);
                FileInfo[] allFiles = TheFolder.GetFiles();
                if (allFiles.Length > 0)
                {
                    for (int i = 0; i < allFiles.Length; i++)
                    {
                        if (allFiles[i].Extension.ToLower() == ".jpg" || allFiles[i].Extension.ToLower() == ".mp4")
                        {
                            // 创建时间
                            if (DateTime.Compare(allFiles[i].CreationTime, result) < 0)
                            {
                                result = allFiles[i].CreationTime;
                            }
                        }
                    }
                }
                DirectoryInfo[] childs = TheFolder.GetDirectories();
                if (childs.Length > 0)
                {
                    for (int j = 0; j < childs.Length; j++)
                    {
                        // Each subfolder's minimum is folded in; a subfolder that fails returns
                        // MaxValue and so never lowers the result.
                        DateTime tmptime = findFileCreationTime(childs[j].FullName);
                        if (DateTime.Compare(tmptime, result) < 0)
                        {
                            result = tmptime;
                        }
                    }
                }

                return result;
            }
            catch (Exception ex)
            {

                // An exception drops any minimum already found in this folder's subtree, not just
                // the failing part.
                return DateTime.MaxValue;
            }
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="strPath"></param>
        /// <returns></returns>
        private int deleteFiles(DateTime start, DateTime end, string strPath)
        {
            // Returns how many matching files were actually deleted in strPath and all its
            // subfolders; for example 3 matching files with one locked gives 2.
            int result = 0;
            if (!Directory.Exists(strPath))
                return result;

            try
            {
                DirectoryInfo TheFolder = new DirectoryInfo(strPath);
                // The start is included and the end excluded, so a whole day is covered. Files are
                // listed once here and the query is run again for Count and for the loop; a file
                // that cannot be deleted is logged, not counted, and the rest go on.
                var files = from f in Directory.GetFiles(strPath)
                            select new { path = f, fi = new FileInfo(f) } into a
                            where (a.fi.Extension.ToLower() == ".jpg" || a.fi.Extension.ToLower() == ".mp4")
                            && a.fi.CreationTime >= start
                            && a.fi.CreationTime < end
                            select a.fi;
                result = result + files.Count();
                if (files.Count() > 0)
                {
                    foreach (var f in files)
                    {
                        try
                        {
                            File.Delete(f.FullName);
                        }
                        catch (Exception ex)
                        {
                            result--;
                            LogHelper.WriteLog("CoveragePlanThread-deleteFiles", ex);
                        }
                    }
                }

                DirectoryInfo[] childs = TheFolder.GetDirectories();
                if (childs.Length > 0)
                {
                    for (int j = 0; j < childs.Length; j++)
                    {
                        // Subfolder counts are added in; if listing subfolders throws, the empty
                        // catch keeps the count reached so far and it is still returned.
                        result = result + deleteFiles(start, end, childs[j].FullName);
                    }
                }
            }
            catch (Exception ex)
            {
                
            }

            return result;
        }

        private void ThreadProc()
        {            
            // The loop ends only through the exit flag, so Stop is the single way to end the
            // thread.
            coverTimer.Start();
            while (true)
            {
                lock (cancelLock)
                {
                    if (isExitFlag)
                    {
                        coverTimer.Stop();
                        break;
                    }
                }

                if (coverTimer.Elapsed.TotalMilliseconds > 60000)
                {
                    double diskfree = 0;
                    lock (setLock)
                    {
                        // Held under setLock so SetDirectoryPath cannot change dirPath while its
                        // root is being read.
                        diskfree = DiskHelper.GetHardDiskFreeSpace(System.IO.Path.GetPathRoot(dirPath)) * 1024;
                    }
                    // For example, with space 5000, scaled free space 4000 and totalspace 100000,
                    // one day is deleted; with free space 6000 nothing happens.
                    if (diskfree < space 
                        && totalspace > space && totalspace > 0)
                    {
                        // One calendar day of files, the day of the oldest file, is deleted per
                        // minute. For example, an oldest file at 2:10 pm gives a window from
                        // 00:00:00 of that date up to 00:00:00 of the next.
                        DateTime dt = findFileCreationTime(dirPath);
                        LogHelper.loginfo.Debug("delete time:" + dt.ToString("yyyy-MM-dd HH:mm:ss"));
                        // No media file was found, so the timer restarts and the next attempt
                        // waits another full minute instead of the next second.
                        if (dt == DateTime.MaxValue)
                        {
                            coverTimer.Restart();
                            continue;
                        }

                        DateTime start = new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0);
                        DateTime end = start.AddDays(1);
                        // Only one day goes per check; if space is still short a minute later, the
                        // next oldest day is removed. If no file of that day can be deleted, the
                        // same day is found again.
                        int count = deleteFiles(start, end, dirPath);
                        Console.WriteLine("Delete count = {0}", count);
                        LogHelper.loginfo.Debug(string.Format("Delete count ={0}", count));
                    }

                    // The timer restarts whether or not anything was deleted.
                    coverTimer.Restart();
                }

                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// 启动线程
        /// </summary>
        public void Start()
        {
            // Configuration is read only here, before the thread starts; exceptions from a missing
            // Size or Path element reach the caller.
            if (workerThread.ThreadState == System.Threading.ThreadState.Unstarted)
            {
                string dirName = "Record";
                string strConfigFilePath = System.AppDomain.CurrentDomain.BaseDirectory + "ConfigureFile\\ConfigureFile.xml";
                string path = string.Empty;
                if (File.Exists(strConfigFilePath))
                {
                    var list = from ele in XDocument.Load(strConfigFilePath).Descendants("StorageSetting")
                               select new
                               {
                                   space = ele.Element("Size").Value,
                                   path = ele.Element("Path").Value
                               };
                    
                    // Only the first StorageSetting element is used, and Size must parse as a
                    // number.
                    this.space = Convert.ToDouble(list.First().space);
                    path = list.First().path;
                }
                else
                {
                    this.space = 5 * 1000;
                }

                // An empty Path falls back to a Record folder under the application directory.
                if (string.IsNullOrEmpty(path))
                {
                    path = System.AppDomain.CurrentDomain.BaseDirectory + dirName;
                }

                string root = System.IO.Path.GetPathRoot(path);
                // The total is taken from the drive holding the chosen folder, which may be other
                // than the one dirPath later points to after SetDirectoryPath.
                totalspace = DiskHelper.GetHardDiskSpace(root) * 1024;
                this.dirPath = path;
                workerThread.Start();
            }
        }

        public void StartOnSpareDrive()
        {
            // Same as Start, except that an empty Path makes it look for a drive with enough free
            // space for a PCBMedia folder.
            if (workerThread.ThreadState == System.Threading.ThreadState.Unstarted)
            {
                string dirName = "PCBMedia";                
                string strConfigFilePath = System.AppDomain.CurrentDomain.BaseDirectory + "ConfigureFile\\ConfigureFile.xml";
                string path = string.Empty;
                if (File.Exists(strConfigFilePath))
                {
                    var list = from ele in XDocument.Load(strConfigFilePath).Descendants("StorageSetting")
                               select new
                               {
                                   space = ele.Element("Size").Value,
                                   path = ele.Element("Path").Value
                               };                    
                    this.space = Convert.ToDouble(list.First().space);
                    path = list.First().path;
                }
                else
                {
                    this.space = 5 * 1000;
                }

                if (string.IsNullOrEmpty(path))
                {
                    bool found = false;
                    // The application's own drive is tried first, but only when it is not C:\ and
                    // its scaled free space exceeds the threshold.
                    string rootPath = System.IO.Path.GetPathRoot(System.AppDomain.CurrentDomain.BaseDirectory);
                    if (!rootPath.Equals("C:\\")
                        && DiskHelper.GetHardDiskFreeSpace(rootPath) * 1024 > this.space)
                    {
                        path = rootPath + dirName;
                        totalspace = DiskHelper.GetHardDiskSpace(rootPath) * 1024;
                        found = true;
                    }

                    if (!found)
                    {
                        // Drives are scanned in GetLogicalDrives order, skipping A, B and C; the
                        // first with enough free space wins. For example, with D holding 3000 and
                        // E holding 8000 against a threshold of 5000, E:\PCBMedia is chosen.
                        foreach (string drive in Directory.GetLogicalDrives())
                        {
                            if (!drive.Equals("A:\\") && !drive.Equals("B:\\") && !drive.Equals("C:\\"))
                            {
                                try
                                {
                                    if (DiskHelper.GetHardDiskFreeSpace(drive) * 1024 > this.space)
                                    {
                                        path = drive + dirName;
                                        totalspace = DiskHelper.GetHardDiskSpace(drive) * 1024;
                                        break;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A drive that throws while being measured is logged and
                                    // skipped.
                                    LogHelper.WriteLog("CoveragePlanThread-Start", ex);
                                }
                            }
                        }
                    }
                    // No drive qualified, so the folder goes under the application directory.
                    if (string.IsNullOrEmpty(path))
                    {
                        path = System.AppDomain.CurrentDomain.BaseDirectory + dirName;
                    }
                }

                this.dirPath = path;
                if (string.IsNullOrEmpty(dirPath))
                {
                    dirPath = System.AppDomain.CurrentDomain.BaseDirectory + dirName;
                }
                // As in Start, the threshold is compared with the size of the disk that holds the
                // folder, whichever way the folder was chosen.
                totalspace = DiskHelper.GetHardDiskSpace(System.IO.Path.GetPathRoot(dirPath)) * 1024;
                workerThread.Start();
            }
        }

        /// <summary>
        /// 线程退出
        /// </summary>
        public void Stop()
        {
            // The worker sees the flag within about a second, because it sleeps 1000 ms between
            // checks.
            lock (cancelLock)
            {
                isExitFlag = true;
                Monitor.PulseAll(cancelLock);
            }
            // Blocks the caller until the loop exits; Join on a thread never started throws
            // ThreadStateException, so this must follow Start.
            workerThread.Join();
        }

        /// <summary>
        /// Takes effect at the next minute check; totalspace keeps the size measured at start.
        /// </summary>
        public void SetDirectoryPath(string path)
        {
            lock (setLock)
            {
                dirPath = path;
            }
        }

        /// <summary>
        /// Takes effect at the next minute check.
        /// </summary>
        public void SetSpace(double size)
        {
            lock (setLock)
            {
                this.space = size;
            }
        }
    }
}
