// Part of the cloud stand-in (see Program.cs): the state shared by both SOAP services and the
// replies in the {code, message, data} form that the client's JsonHelper reads.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace CloudService
{
    public class User
    {
        public int id { get; set; }
        public string userPhone { get; set; }
        public string userPass { get; set; }
        public string userName { get; set; }
        public string userAddress { get; set; }
        public string userArea { get; set; }
        public int userAreaId { get; set; }
        public string userCity { get; set; }
        public string userProvince { get; set; }
        public int roleId { get; set; }
        public string createTime { get; set; }
    }

    public class Device
    {
        public string Name;
        public string Ip;
        public long OnlineId;
        public string BoundPhone;
    }

    public class CloudFile
    {
        public string mac;
        public string type;
        public string fileBucket { get; set; }
        public string fileName { get; set; }
        public string fileImgName { get; set; }
        public string fileUrl { get; set; }
        public long fileSize { get; set; }
        public long createTime { get; set; }
    }

    public class CloudState
    {
        // Key and IV of the client's DesHelper: the device MAC arrives 3DES-encrypted.
        private static readonly byte[] key = Encoding.ASCII.GetBytes("ShortCamII-PCBClient-3DK");
        private static readonly byte[] iv = Encoding.ASCII.GetBytes("PCB-IV08");

        public readonly object Gate = new object();
        public readonly string DataDir;
        public readonly Dictionary<string, string> SmsCodes = new Dictionary<string, string>();
        public readonly Dictionary<string, User> Users = new Dictionary<string, User>();
        public readonly Dictionary<string, string> Tokens = new Dictionary<string, string>();
        public readonly Dictionary<string, Device> Devices = new Dictionary<string, Device>();
        public readonly List<CloudFile> Files = new List<CloudFile>();
        private long nextId = 1000;

        public CloudState(string dataDir)
        {
            DataDir = dataDir;
        }

        public long NextId()
        {
            return Interlocked.Increment(ref nextId);
        }

        public static string Reply(string code, string zh, string en, object data = null)
        {
            return JsonSerializer.Serialize(new { code, message = zh + "#" + en, data = data ?? "" });
        }

        public static string Ok(object data = null)
        {
            return Reply("200", "成功", "Success", data);
        }

        /// <summary>The plain MAC, or null when the text is not one DesHelper made.</summary>
        public static string DecryptMac(string cipher)
        {
            try
            {
                using (var des = TripleDES.Create())
                {
                    byte[] data = Convert.FromBase64String(cipher);
                    string mac = Encoding.UTF8.GetString(des.CreateDecryptor(key, iv).TransformFinalBlock(data, 0, data.Length));
                    return mac.Length > 0 ? mac : null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>Checks and uses up the SMS code last sent to the phone.</summary>
        public bool TakeCode(string phone, string code)
        {
            if (phone != null && SmsCodes.TryGetValue(phone, out string sent) && sent == code)
            {
                SmsCodes.Remove(phone);
                return true;
            }
            return false;
        }

        /// <summary>The user a token belongs to, or null.</summary>
        public User UserOf(string token)
        {
            return token != null && Tokens.TryGetValue(token, out string phone) ? Users[phone] : null;
        }

        /// <summary>The file that holds an object of the store.</summary>
        public static string ObjectPath(string dataDir, string bucket, string key)
        {
            return Path.Combine(dataDir, "objects", bucket, key);
        }
    }
}
