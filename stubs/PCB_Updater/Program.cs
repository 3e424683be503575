// Plain stand-in for the vendor's updater. ShortCam II runs it as
//   PCB_Updater.exe <culture> "<zip>"
// and exits; it waits for the program to close, unpacks the zip over its own folder (the
// program folder) and starts "ShortCam II.exe" again.
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Threading;

namespace PCB_Updater
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 2 || !File.Exists(args[1]))
            {
                Console.Error.WriteLine("usage: PCB_Updater <culture> \"<zip>\"");
                return 1;
            }
            for (int i = 0; i < 60 && Process.GetProcessesByName("ShortCam II").Length > 0; i++)
            {
                Thread.Sleep(500);
            }

            string dir = AppDomain.CurrentDomain.BaseDirectory;
            using (ZipArchive zip = ZipFile.OpenRead(args[1]))
            {
                foreach (ZipArchiveEntry entry in zip.Entries)
                {
                    string target = Path.Combine(dir, entry.FullName);
                    if (entry.Name.Length == 0)
                    {
                        Directory.CreateDirectory(target);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    entry.ExtractToFile(target, true);
                }
            }

            Process.Start(Path.Combine(dir, "ShortCam II.exe"));
            return 0;
        }
    }
}
