/*
 * Saves and loads the measurement-area list as JSON in one fixed file under the application
 * folder, using a generic writer and a reader typed to List<AreaModel>.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using PCB_Client.Models;

namespace PCB_Client.Helpers
{
    /// <summary>
    /// 测温区域保存在 ConfigureFile\Areas.json
    /// </summary>
    public static class AreasJsonHelper
    {
        private static readonly string filePath = AppDomain.CurrentDomain.BaseDirectory + "ConfigureFile\\Areas.json";

        /// <summary>
        /// 保存区域；null 清空文件
        /// </summary>
        public static void SetJfileByObj<T>(T obj)
        {
            // A null object writes an empty file rather than the JSON literal null. WriteAllText
            // throws if the ConfigureFile folder does not exist.
            File.WriteAllText(filePath, obj == null ? "" : JsonConvert.SerializeObject(obj));
        }

        /// <summary>
        /// 读取区域；没有文件时返回 null
        /// </summary>
        public static List<AreaModel> GetAreasFromFile()
        {
            // A missing file yields null rather than an empty list, so callers must check for
            // null.
            if (!File.Exists(filePath))
            {
                return null;
            }
            return JsonConvert.DeserializeObject<List<AreaModel>>(File.ReadAllText(filePath));
        }
    }
}
