/*
 * Keeps the id of the last server notice shown as a single JSON number in a fixed file under the
 * application folder. Reading never throws, but writing can.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace PCB_Client.Helpers
{
    /// <summary>
    /// 已显示过的服务器通知ID，保存在 ConfigureFile\Notify.json
    /// </summary>
    public static class NotifyJsonHelper
    {
        private static readonly string filePath = AppDomain.CurrentDomain.BaseDirectory + "ConfigureFile\\Notify.json";

        /// <summary>
        /// 读取已显示的通知ID；没有显示过为0，文件无法读取为-1
        /// </summary>
        public static int GetNotifyIdFromFile()
        {
            try
            {
                if (!File.Exists(filePath))
                {
                    return 0;
                }
                // Any read or parse failure, such as a locked file or non-numeric content, is
                // caught and reported as -1.
                return JsonConvert.DeserializeObject<int>(File.ReadAllText(filePath));
            }
            catch (Exception)
            {
                return -1;
            }
        }

        public static void SetJfileByObj(int id)
        {
            // Unlike the reader, this is not guarded: it throws if the folder is missing or the
            // file cannot be written.
            File.WriteAllText(filePath, JsonConvert.SerializeObject(id));
        }
    }
}
