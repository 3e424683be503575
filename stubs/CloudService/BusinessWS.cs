// Part of the cloud stand-in (see Program.cs): the business service behind the client's
// BusinessWSImpl: devices, upload credentials, file records and versions.
using System.ServiceModel;
using System.Text.Json;

namespace CloudService
{
    [ServiceContract(Namespace = IUserWS.NS)]
    public interface IBusinessWS
    {
        [OperationContract(Action = "deviceLogin")] string deviceLogin(string mac, string ip, string deviceName, long loginTime);
        [OperationContract(Action = "deviceLogout")] string deviceLogout(string mac, long onlineId, long logoutTime);
        [OperationContract(Action = "getUploadToken")] string getUploadToken(string mac);
        [OperationContract(Action = "uploadFileInfo")] string uploadFileInfo(string mac, string fileName, string fileBucket, string fileImgName, string type, long fileSize, string token);
        [OperationContract(Action = "listFiles")] string listFiles(string token, string mac, string type, string nameLike, int size, int no);
        [OperationContract(Action = "getLastVision")] string getLastVision(string versionLine);
    }

    /// <summary>One record of &lt;data&gt;/versions.json; type 0 is the app, 2 the device firmware.</summary>
    public class VersionRecord
    {
        public string line { get; set; }
        public int id { get; set; }
        public int type { get; set; }
        public int visionCode { get; set; }
        public string visionName { get; set; }
        public string softName { get; set; }
        public string fileBucket { get; set; }
        public string filePath { get; set; }
        public long createTime { get; set; }
    }

    public class BusinessWS : IBusinessWS
    {
        private static readonly string UnknownDevice = CloudState.Reply("404", "设备未登录", "The device is not logged in");
        private readonly CloudState state;
        private readonly IHttpContextAccessor http;

        public BusinessWS(CloudState state, IHttpContextAccessor http)
        {
            this.state = state;
            this.http = http;
        }

        public string deviceLogin(string mac, string ip, string deviceName, long loginTime)
        {
            string plain = CloudState.DecryptMac(mac);
            if (plain == null)
            {
                return CloudState.Reply("400", "设备无效", "Invalid device");
            }
            lock (state.Gate)
            {
                if (!state.Devices.TryGetValue(plain, out Device device))
                {
                    state.Devices[plain] = device = new Device();
                }
                device.Name = deviceName;
                device.Ip = ip;
                device.OnlineId = state.NextId();
                return CloudState.Ok(new { onlineId = device.OnlineId.ToString() });
            }
        }

        public string deviceLogout(string mac, long onlineId, long logoutTime)
        {
            lock (state.Gate)
            {
                string plain = CloudState.DecryptMac(mac);
                if (plain == null || !state.Devices.TryGetValue(plain, out Device device) || device.OnlineId == 0 || device.OnlineId != onlineId)
                {
                    return UnknownDevice;
                }
                device.OnlineId = 0;
                return CloudState.Ok();
            }
        }

        public string getUploadToken(string mac)
        {
            lock (state.Gate)
            {
                string plain = CloudState.DecryptMac(mac);
                if (plain == null || !state.Devices.ContainsKey(plain))
                {
                    return UnknownDevice;
                }
                var request = http.HttpContext.Request;
                return CloudState.Ok(new
                {
                    bucket = "device-" + plain.Replace(":", "").Replace("-", "").ToLowerInvariant(),
                    endpoint = request.Scheme + "://" + request.Host + "/oss",
                    authInfo = new
                    {
                        accessKeyId = Guid.NewGuid().ToString("N"),
                        accessKeySecret = Guid.NewGuid().ToString("N"),
                        expiration = DateTime.UtcNow.AddHours(1).ToString("o"),
                        securityToken = Guid.NewGuid().ToString("N")
                    }
                });
            }
        }

        public string uploadFileInfo(string mac, string fileName, string fileBucket, string fileImgName, string type, long fileSize, string token)
        {
            lock (state.Gate)
            {
                if (state.UserOf(token) == null)
                {
                    return CloudState.Reply("401", "请先登录", "Please log in first");
                }
                string plain = CloudState.DecryptMac(mac);
                if (plain == null || !state.Devices.ContainsKey(plain))
                {
                    return UnknownDevice;
                }
                var request = http.HttpContext.Request;
                state.Files.Add(new CloudFile
                {
                    mac = plain,
                    type = type,
                    fileBucket = fileBucket,
                    fileName = fileName,
                    fileImgName = fileImgName,
                    fileUrl = request.Scheme + "://" + request.Host + "/oss/" + fileBucket + "/" + fileName,
                    fileSize = fileSize,
                    createTime = DateTimeOffset.Now.ToUnixTimeMilliseconds()
                });
                return CloudState.Ok();
            }
        }

        public string listFiles(string token, string mac, string type, string nameLike, int size, int no)
        {
            lock (state.Gate)
            {
                if (state.UserOf(token) == null)
                {
                    return CloudState.Reply("401", "请先登录", "Please log in first");
                }
                var found = state.Files
                    .Where(f => f.mac == mac && (string.IsNullOrEmpty(type) || f.type == type)
                        && (string.IsNullOrEmpty(nameLike) || f.fileName.Contains(nameLike, StringComparison.OrdinalIgnoreCase)))
                    .OrderByDescending(f => f.createTime)
                    .ToList();
                size = Math.Max(size, 1);
                no = Math.Max(no, 1);
                return CloudState.Ok(new { total = found.Count, list = found.Skip((no - 1) * size).Take(size) });
            }
        }

        public string getLastVision(string versionLine)
        {
            string file = Path.Combine(state.DataDir, "versions.json");
            var records = File.Exists(file) ? JsonSerializer.Deserialize<List<VersionRecord>>(File.ReadAllText(file)) : new List<VersionRecord>();
            VersionRecord Newest(int type) => records.Where(r => r.line == versionLine && r.type == type).OrderByDescending(r => r.visionCode).FirstOrDefault();
            return CloudState.Ok(new { softVision = Newest(0), firmVision = Newest(2) });
        }
    }
}
