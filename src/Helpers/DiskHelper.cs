/*
 * Reports free and total capacity of a drive through DriveInfo, converting bytes to GiB by
 * dividing by 1024 three times.
 */
using System.IO;

namespace PCB_Client.Helpers
{
    /// <summary>
    /// 磁盘空间，单位GB
    /// </summary>
    public static class DiskHelper
    {
        /// <summary>
        /// 获取指定盘符的剩余空间(GB)
        /// </summary>
        public static double GetHardDiskFreeSpace(string driveName)
        {
            // AvailableFreeSpace respects per-user disk quotas. For example, 53,687,091,200 bytes
            // gives 50.0. A drive that is not ready throws IOException.
            return new DriveInfo(driveName).AvailableFreeSpace / 1024.0 / 1024.0 / 1024.0;
        }

        /// <summary>
        /// 获取指定盘符的总空间(GB)
        /// </summary>
        public static double GetHardDiskSpace(string driveName)
        {
            return new DriveInfo(driveName).TotalSize / 1024.0 / 1024.0 / 1024.0;
        }
    }
}
