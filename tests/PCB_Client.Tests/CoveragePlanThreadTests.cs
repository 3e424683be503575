/*
 * Tests CoveragePlanThread's clearing of storage folders when a drive has less room than the set
 * limit. MakeFile creates files with backdated timestamps. StartPlan starts a plan and gives it a
 * folder and a limit in megabytes. The test runs two plans side by side: one is started directly,
 * and one is started from a settings file written just for it. It then polls for up to 90 seconds
 * until both plans have deleted their oldest files. Finally it stops both plans and checks which
 * files are gone and which remain.
 */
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
        /// <summary>
        /// Creates the folder if needed and writes the file with its own name as content. It then
        /// sets both the creation and last-write times, so the given time is what either platform
        /// reports, and returns the full path.
        /// </summary>
        internal static string MakeFile(string dir, string name, DateTime time)
        {
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, name);
            // The content is written before the times are set because writing afterwards would
            // move the last-write time to now.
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
            // The limit is the midpoint of free space and total size, converted from bytes to
            // megabytes. For example, 20 GiB free of 100 GiB gives 61440 MB. That is more than is
            // free, so the plan sees a shortfall, but less than the disk can hold. The 2.0 keeps
            // the halving from truncating.
            plan.SetSpace((drive.AvailableFreeSpace + drive.TotalSize) / 2.0 / 1024 / 1024);
            return plan;
        }

        [Fact]
        public void LowDiskDeletesTheOldestDayAndKeepsNewerFiles()
        {
            // A fresh random folder under the temp path keeps runs from seeing each other's files.
            string dir = Path.Combine(Path.GetTempPath(), "cover_" + Guid.NewGuid().ToString("N"));
            DateTime oldest = DateTime.Today.AddDays(-10);
            // All five files fall inside the oldest day: one at exactly midnight, one 500 ms
            // before the next midnight, and one in a subfolder. The test expects every one of them
            // deleted.
            string[] oldDay =
            {
                MakeFile(dir, "Pic_a.JPG", oldest.AddHours(9)),
                MakeFile(dir, "Rec_b.mp4", oldest.AddHours(18)),
                MakeFile(Path.Combine(dir, "sub"), "Pic_c.jpg", oldest.AddHours(12)),
                MakeFile(dir, "Pic_f.jpg", oldest),
                MakeFile(dir, "Rec_g.mp4", oldest.AddDays(1).AddMilliseconds(-500)),
            };
            // The test expects all three of these to survive: a picture one hour into the next
            // day, a recording made now, and a text file that is three days older than the oldest
            // media day.
            string[] kept =
            {
                MakeFile(dir, "Pic_d.jpg", oldest.AddDays(1).AddHours(1)),
                MakeFile(dir, "Rec_e.mp4", DateTime.Now),
                MakeFile(dir, "notes.txt", oldest.AddDays(-3)),
            };

            // StartOnSpareDrive with the storage folder named in the settings file, at the path it
            // reads (the test host's base directory may lack the trailing separator).
            string dir1 = Path.Combine(Path.GetTempPath(), "cover_" + Guid.NewGuid().ToString("N"));
            string old1 = MakeFile(dir1, "Pic_h.jpg", oldest.AddHours(9));
            string kept1 = MakeFile(dir1, "Pic_i.jpg", DateTime.Now);
            string configDir = AppDomain.CurrentDomain.BaseDirectory + "ConfigureFile";
            string config = configDir + "\\ConfigureFile.xml";
            // Keeps any existing settings file so the finally block can put it back.
            string shipped = File.Exists(config) ? File.ReadAllText(config) : null;
            // Records whether the settings folder is created here, so it is removed afterwards
            // only in that case.
            bool madeDir = !Directory.Exists(configDir);
            Directory.CreateDirectory(configDir);
            File.WriteAllText(config, "<Configuration><StorageSetting><Path>" + dir1 + "</Path><Size>5000</Size></StorageSetting></Configuration>");
            var plan1 = new CoveragePlanThread();
            try
            {
                // StartOnSpareDrive reads the settings while the written file is in place; the
                // restore runs even if this throws.
                plan1.StartOnSpareDrive();
            }
            finally
            {
                if (shipped != null)
                {
                    File.WriteAllText(config, shipped);
                }
                else
                {
                    File.Delete(config);
                }
                if (madeDir)
                {
                    Directory.Delete(configDir);
                }
            }
            var drive = new DriveInfo(Path.GetPathRoot(dir1));
            // After the settings file is restored, plan1's limit is replaced with the same
            // midpoint StartPlan uses, so its drive also counts as short of space.
            plan1.SetSpace((drive.AvailableFreeSpace + drive.TotalSize) / 2.0 / 1024 / 1024);

            CoveragePlanThread plan = StartPlan(dir);
            try
            {
                // Checks once a second for up to 90 seconds and ends early once both watched old
                // files are gone.
                for (int i = 0; i < 90 && (File.Exists(oldDay[0]) || File.Exists(old1)); i++)
                {
                    Thread.Sleep(1000);
                }
            }
            finally
            {
                // Both plans are stopped in the finally block so their threads end even when the
                // wait or an assertion fails.
                plan.Stop();
                plan1.Stop();
            }

            // The file path is passed as the assertion message so a failure names the file.
            Assert.All(oldDay, f => Assert.False(File.Exists(f), f));
            Assert.All(kept, f => Assert.True(File.Exists(f), f));
            Assert.False(File.Exists(old1));
            Assert.True(File.Exists(kept1));
        }
    }
}
