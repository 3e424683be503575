using System;
using System.IO;
using System.Threading;
using PCB_Client;
using Xunit;

namespace PCB_Client.Tests
{
    /// <summary>
    /// Job 43: the storage coverage plan, started as ConfigurationViewModel starts it and then
    /// pointed at a folder and a size limit through SetDirectoryPath/SetSpace.
    /// </summary>
    public class CoveragePlanThreadTests
    {
        internal static string MakeFile(string dir, string name, DateTime time)
        {
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, name);
            // Windows reads the creation time; Mono on Linux reports the older of mtime and ctime.
            File.SetCreationTime(path, time);
            File.SetLastWriteTime(path, time);
            return path;
        }

        /// <summary>Starts the plan with a limit above the disk's free space and below its size.</summary>
        internal static CoveragePlanThread StartPlan(string dir)
        {
            var plan = new CoveragePlanThread();
            plan.Start();
            plan.SetDirectoryPath(dir);
            var drive = new DriveInfo(Path.GetPathRoot(dir));
            plan.SetSpace((drive.AvailableFreeSpace + drive.TotalSize) / 2.0 / 1024 / 1024);
            return plan;
        }

        [Fact]
        public void LowDiskDeletesTheOldestDayAndKeepsNewerFiles()
        {
            string dir = Path.Combine(Path.GetTempPath(), "cover_" + Guid.NewGuid().ToString("N"));
            DateTime oldest = DateTime.Today.AddDays(-10);
            string[] oldDay =
            {
                MakeFile(dir, "Pic_a.JPG", oldest.AddHours(9)),
                MakeFile(dir, "Rec_b.mp4", oldest.AddHours(18)),
                MakeFile(Path.Combine(dir, "sub"), "Pic_c.jpg", oldest.AddHours(12)),
            };
            string[] kept =
            {
                MakeFile(dir, "Pic_d.jpg", oldest.AddDays(1).AddHours(1)),
                MakeFile(dir, "Rec_e.mp4", DateTime.Now),
                MakeFile(dir, "notes.txt", oldest.AddDays(-3)),
            };

            CoveragePlanThread plan = StartPlan(dir);
            try
            {
                for (int i = 0; i < 90 && File.Exists(oldDay[0]); i++)
                {
                    Thread.Sleep(1000);
                }
            }
            finally
            {
                plan.Stop();
            }

            Assert.All(oldDay, f => Assert.False(File.Exists(f), f));
            Assert.All(kept, f => Assert.True(File.Exists(f), f));
        }
    }
}
