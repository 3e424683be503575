using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Reflection;

using PCB_Client.Models;


namespace PCB_Client.WebService
{
    /// <summary>
    /// json帮助类
    /// </summary>
    public class JsonHelper : Singleton<JsonHelper>
    {
        /// <summary>
        /// 通过泛型获取json字符串
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public string GetJstringFromObject<T>(T obj) 
        {
            // On a serialization failure the empty string is returned, never null, and nothing is
            // logged.
            string jstr = "";
            try
            {
                // Serialization uses the library's default settings, so property names go out as
                // declared and null members are written as null.
                jstr = JsonConvert.SerializeObject(obj);
            }
            catch (Exception ex)
            { 
            }
            return jstr;
        }      


        /// <summary>
        /// 根据Json字符串获取ret对象
        /// </summary>
        /// <param name="jstr"></param>
        /// <returns></returns>
        public ret GetRetByJstring(string jstr)
        {
            try
            {

                // A null or malformed string, or a top-level value that is not an object, throws
                // here and makes the method return null. Keys must match property names exactly,
                // including case.
                Dictionary<string, object> dic = JsonConvert.DeserializeObject<Dictionary<string, object>>(jstr);


                List<PropertyInfo> prlist = new List<PropertyInfo>();
                Array.ForEach(typeof(ret).GetProperties(), p => prlist.Add(p));


                ret r = new ret();

                prlist.ForEach(p =>
                {
                    try
                    {
                        // Each property is set on its own, so one failure leaves only that
                        // property at its default. A missing key throws KeyNotFoundException, and
                        // a JSON null throws on ToString. Any property that is not a string throws
                        // on SetValue, because every value is passed in as text. Nested objects or
                        // arrays arrive as their JSON text.
                        p.SetValue(r, dic[p.Name].ToString(), null);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteLog("JsonHelper.cs-GetRetByJstring:", ex);
                    }

                }
                );



                return r;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("JsonHelper.cs-GetRetByJstring:", ex);
            }
            return null;
        }


        /// <summary>
        /// 使用字典方法根据Json字符串获取泛型对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="jstr"></param>
        /// <returns></returns>
        public T GetObjectByJstringUsingDictionary<T>(string jstr) where T : class, new()
        {         
            try
            {
                // A null, malformed or non-object string lands in the outer catch, so nothing is
                // partly built in that case.
                Dictionary<string, object> dic = JsonConvert.DeserializeObject<Dictionary<string, object>>(jstr);


                List<PropertyInfo> prlist = new List<PropertyInfo>();
                Array.ForEach(typeof(T).GetProperties(), p => prlist.Add(p));



                T r = new T();

                prlist.ForEach(p =>
                {
                    try
                    {
                        // This follows the same per-property rules as GetRetByJstring. Only string
                        // properties of T can be filled this way.
                        p.SetValue(r, dic[p.Name].ToString(), null);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteLog("JsonHelper.cs-GetObjectByJstringUsingDictionary:", ex); 
                    }

                }
                );



                 return r;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("JsonHelper.cs-GetObjectByJstringUsingDictionary:", ex);
            }
  
            // Because T is constrained to class, this is null, so callers must tell a failed parse
            // from a filled object.
            return default(T);
        }

        /// <summary>
        /// 根据Json字符串获取泛型对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="jstr"></param>
        /// <returns></returns>
        public T GetObjectByJstring<T>(string jstr) where T : class, new()
        {
            try
            {
                // The text "null" deserializes to null without an exception, so a null result does
                // not always mean a parse failure was logged.
                return JsonConvert.DeserializeObject<T>(jstr);
            }
            catch (Exception ex) { LogHelper.WriteLog("JsonHelper.cs-GetObjectByJstring:", ex); }
            return default(T);
        }

        /// <summary>
        /// 根据Json字符串获取泛型对象List
        /// </summary>
        /// <param name="jstr"></param>
        /// <returns></returns>
        public List<ret> GetRetListByJstring(string jstr) 
        {
            try
            {
                List<ret> jsonList = new List<ret>();
                // Text that is not a JSON array throws here; the error is logged and null returned.
                JArray jsonAll = JArray.Parse(jstr);
                for (int i = 0; i < jsonAll.Count; i++)
                {
                    // If one element lacks code, message or data, indexing yields null and
                    // ToString throws. The whole result then becomes null, not a partial list.
                    JObject jsonOne = JObject.Parse(jsonAll[i].ToString());//将JSON对象序列化
                    ret oneJsonVersion = new ret();
                    oneJsonVersion.code    = jsonOne["code"].ToString();
                    oneJsonVersion.message = jsonOne["message"].ToString();
                    oneJsonVersion.data    = jsonOne["data"].ToString();

                    jsonList.Add(oneJsonVersion);
                }
                return jsonList;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("JsonHelper.cs-GetRetListByJstring:", ex);
            }
            return null;
        }

        /// <summary>
        /// 根据Json字符串获取泛型对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="jstr"></param>
        /// <returns></returns>
        public List<T> GetObjectListByJstring<T>(string jstr) where T : class,new()
        {
            try
            {

                List<PropertyInfo> prlist = new List<PropertyInfo>();
                Array.ForEach(typeof(T).GetProperties(), p => prlist.Add(p));


                List<T> jsonList = new List<T>();
                // An empty array gives an empty list, not null.
                JArray jsonAll = JArray.Parse(jstr);
                for (int i = 0; i < jsonAll.Count; i++)
                {
                    // Each element is re-parsed as an object, so a single non-object element
                    // aborts the whole list and the method returns null.
                    JObject item = JObject.Parse(jsonAll[i].ToString());//将JSON对象序列化

                    T r = new T();

                    prlist.ForEach(p =>
                    {
                        try
                        {
                            // The JObject indexer returns null for a missing name, so ToString
                            // throws and only this property stays at its default. The other
                            // properties and elements are still filled.
                            p.SetValue(r, item[p.Name].ToString(), null);
                        }
                        catch (Exception ex)
                        {
                            LogHelper.WriteLog("JsonHelper.cs-GetObjectListByJstring1:", ex);
                        }

                    }
                    );


                    jsonList.Add(r);

                }
                return jsonList;
            }
            catch (Exception ex) { LogHelper.WriteLog("JsonHelper.cs-GetObjectListByJstring2:", ex); }
            return null;
        }

    }


    /// <summary>
    /// ret_data_deviceLogin 设备登陆信息
    /// </summary>
    public class ret_data_deviceLogin
    {
        /// <summary>
        /// 设备ID
        /// </summary>
        public string onlineId { get; set; }
    }

    /// <summary>
    /// 地区对象
    /// </summary>
    public class ret_data_getAreas_area
    {
        /// <summary>
        /// 地区ID
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 地区名称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// Newtonsoft fills this by name matching, so the property name has to stay identical to
        /// the JSON key.
        /// </summary>
        public string pid { get; set; }


    }
 


    /// <summary>
    /// 获取文件访问OSS对象的访问凭证
    /// </summary>
    public class ret_data_getFileToken
    {
        /// <summary>
        /// 桶
        /// </summary>
        public string bucket { get; set; }

        /// <summary>
        /// 终节点
        /// </summary>
        public string endpoint { get; set; }


        /// <summary>
        /// 授权信息
        /// </summary>
        public ret_data_getFileToken_authInfo authInfo { get; set; }
    }


    /// <summary>
    /// 授权信息
    /// </summary>
    public class ret_data_getFileToken_authInfo
    {


        /// <summary>
        /// ID
        /// </summary>
        public string accessKeyId { get; set; }        /// <summary>
        /// 密匙
        /// </summary>
        public string accessKeySecret { get; set; }

        /// <summary>
        /// 过期时间
        /// </summary>
        public string expiration { get; set; }

        /// <summary>
        /// 令牌
        /// </summary>
        public string securityToken { get; set; }
    }

    /// <summary>
    /// ret_data_getLastestVersion 获取软件和固件的最新版本
    /// </summary>
    public class ret_data_getLastestVersion
    {
        /// <summary>
        /// 软件
        /// </summary>
        public ret_data_getLastestVersion_Version softVision { get; set; }

        /// <summary>
        /// 固件
        /// </summary>
        public ret_data_getLastestVersion_Version firmVision { get; set; }
    }

    /// <summary>
    /// 固件信息
    /// </summary>
    public class ret_data_getLastestVersion_Version
    {
        /// <summary>
        /// 文件存储目录
        /// </summary>
        public string fileBucket { get; set; }

        /// <summary>
        /// 存储路径
        /// </summary>
        public string filePath { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public long createTime { get; set; }

        /// <summary>
        /// 版本id
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// 固件名称
        /// </summary>
        public string softName { get; set; }

        /// <summary>
        /// 版本类型
        /// 0：系统固件软件
        /// 1：系统固件信道板
        /// 2：主控版设备固件
        /// 3：信道版设备固件
        /// </summary>
        public int type { get; set; }

        /// <summary>
        /// 版本码
        /// </summary>
        public int visionCode { get; set; }

        /// <summary>
        /// 版本名称
        /// </summary>
        public string visionName { get; set; }
    }


    /// <summary>
    /// 用户数据
    /// </summary>
    public class ret_data_user
    {
        /// <summary>
        /// 创建时间
        /// </summary>
        public string createTime { get; set; }

        /// <summary>
        /// 主键id
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// userType
        /// </summary>
        public int roleId { get; set; }



        /// <summary>
        /// userAddress
        /// </summary>
        public string userAddress { get; set; }

        /// <summary>
        /// userArea
        /// </summary>
        public string userArea { get; set; }

        /// <summary>
        /// userAreaId
        /// </summary>
        public int userAreaId { get; set; }

        /// <summary>
        /// userCity
        /// </summary>
        public string userCity { get; set; }

        /// <summary>
        /// userName
        /// </summary>
        public string userName { get; set; }

        /// <summary>
        /// userPass
        /// </summary>
        public string userPass { get; set; }

        /// <summary>
        /// userPhone
        /// </summary>
        public string userPhone { get; set; }

        /// <summary>
        /// userProvince
        /// </summary>
        public string userProvince { get; set; }
    }


    /// <summary>
    /// 版本数据
    /// </summary>
    public class ret_data_version
    {
        /// <summary>
        /// 创建时间
        /// </summary>
        public string createTime { get; set; }        /// <summary>
        /// 文件存储目录
        /// </summary>
        public string fileBucket { get; set; }

        /// <summary>
        /// 存储路径
        /// </summary>
        public string filePath { get; set; }

        /// <summary>
        /// 版本id
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// 固件名称
        /// </summary>
        public string softName { get; set; }

        /// <summary>
        /// 版本码
        /// </summary>
        public string visionCode { get; set; }

        /// <summary>
        /// 版本名称
        /// </summary>
        public string visionName { get; set; }
    }
    /// <summary>
    /// 接口返回：code 为 "200" 时成功，data 为数据的 json 文本
    /// </summary>
    public class ret
    {
        public string code { get; set; }

        public string message { get; set; }

        public string data { get; set; }
    }

    /// <summary>
    /// 云端文件列表
    /// </summary>
    public class ret_data_listFiles
    {
        /// <summary>
        /// 符合条件的文件总数
        /// </summary>
        public int total { get; set; }

        /// <summary>
        /// 当前页
        /// </summary>
        public List<ret_data_listFiles_listitem> list { get; set; }
    }

    /// <summary>
    /// 云端文件
    /// </summary>
    public class ret_data_listFiles_listitem
    {
        public string fileBucket { get; set; }

        public string fileName { get; set; }

        /// <summary>
        /// 缩略图文件名
        /// </summary>
        public string fileImgName { get; set; }

        public string fileUrl { get; set; }

        /// <summary>
        /// 文件大小(字节)
        /// </summary>
        public long fileSize { get; set; }

        /// <summary>
        /// 创建时间戳(毫秒)
        /// </summary>
        public long createTime { get; set; }
    }

    /// <summary>
    /// 时间帮助类
    /// </summary>
    public class TimeHelper
    {

        /// <summary>
        /// 获取时间戳
        /// </summary>
        /// <param name="datetime"></param>
        /// <returns></returns>
        public static long GetTimeStamp(DateTime datetime)
        {
            // Unix epoch milliseconds: a local time is taken to UTC first, so 1970-01-01
            // 00:00:01.5 UTC gives 1500 on any machine. Convert.ToInt64 rounds any fractional
            // millisecond to the nearest value instead of truncating it.
            return Convert.ToInt64((datetime.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds);
        }

        /// <summary>
        /// 获取时间
        /// </summary>
        /// <param name="int64"></param>
        /// <returns></returns>
        public static DateTime GetDateTime(long int64) {
            // This is the inverse of GetTimeStamp: 1500 gives 1970-01-01 00:00:01.5 UTC, shown
            // as local time. Negative values land before 1970, and values past the DateTime range
            // throw ArgumentOutOfRangeException to the caller.
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(int64).ToLocalTime();
        }
    }



}
