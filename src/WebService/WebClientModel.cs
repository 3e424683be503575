/*
 * Wraps a device client's calls to two web service proxies (user and business) and to Aliyun OSS
 * object storage, keeping the shared state in public fields of one singleton. Device login stores
 * the mac that the login, token and upload-info calls send encrypted. GetToken then stores the
 * bucket, endpoint and temporary credentials that osscli reads for every upload and download. The
 * asynchronous wrappers only send a request and deliver the answer through the caller's completed
 * handler. The synchronous ones parse the JSON reply and treat code "200" as success.
 * WebServiceModel holds the two static proxies that every call shares.
 */
using Aliyun.OSS;
using Newtonsoft.Json.Linq;
using PCB_Client;
using PCB_Client.BusinessService;
using PCB_Client.Helpers;
using PCB_Client.Models;
using PCB_Client.UserService;
using System;
using System.IO;

namespace PCB_Client.WebService
{
    public class WebClientModel : Singleton<WebClientModel>
    {
        /// <summary>
        /// Set by DeviceLogin. LoginByPass, LoginByCode and both GetToken overloads send nothing
        /// while it is blank, so a device login must come first. Most calls send it through
        /// Encrypt3DES, but ModifyUserInfo and ListFiles send it as is.
        /// </summary>
        public string mac = "";
        public string ip = "192.168.88.88";
        public string deviceName = "PCB";

        /// <summary>
        /// The Specified flags travel beside value-type arguments in the proxy calls; under the
        /// XmlSerializer convention a false flag leaves the value out, so they stay true.
        /// </summary>
        public long loginTime = 0;
        public bool loginTimeSpecified = true;
        /// <summary>
        /// Only read here: DeviceLogout sends whatever value it holds, which is 0 unless other code
        /// sets the public field.
        /// </summary>
        public long onlineId = 0;
        public bool onlineIdSpecified = true;
        public long logoutTime = 0;
        public bool logoutTimeSpecified = true;
        /// <summary>
        /// Overwritten with the last values passed to GetCode, Register, LoginByPass, LoginByCode
        /// and ModifyPass.
        /// </summary>
        public string userPhone = "10000000000";
        public string smsCode = "1234";
        public string userPass = "123456";

        /// <summary>
        /// Sent by ModifyUserPhone, GetUserInfo, ModifyUserInfo and ListFiles, but this class never
        /// assigns it, so the caller must store it from a login reply first.
        /// </summary>
        public string token = "";

        /// <summary>
        /// Filled by the synchronous GetToken; every upload writes to this bucket, and
        /// UploadFileInfo reports it.
        /// </summary>
        public string fileBucket = "";
        public string fileToken = "";

        /// <summary>
        /// Overwritten by each image upload with its object key, so it holds only the last one.
        /// </summary>
        public string jpgFileName = "";
        public string jpgImgName = "";

        public string mp4FileName = "";
        public string mp4ImgName = "";

        public int pageSize = 20;
        public int pageNo = 20;
        public string fileType = "";

        public readonly string JPG_TYPE = "jpg";
        public readonly string MP4_TYPE = "mp4";
        /// <summary>
        /// Sent with fileSize in UploadFileInfo so the size is serialized.
        /// </summary>
        public bool fileSizeSpecified = true;


        /// <summary>
        /// Starts from the application setting and is replaced by the endpoint in a successful
        /// GetToken reply.
        /// </summary>
        public string endPoint = Properties.Settings.Default.PCB_Client_Oss_EndPoint;
        /// <summary>
        /// These four start empty and are filled together by the synchronous GetToken; expiration
        /// is stored, while the other three feed osscli.
        /// </summary>
        public string accessKeyId = "";
        public string accessKeySecret = "";
        public string expiration = "";
        public string securityToken = "";

        /// <summary>
        /// Builds a new client on each call from the current field values, so credentials from the
        /// latest GetToken apply at once; before that, the key fields are empty strings.
        /// </summary>
        public OssClient osscli()
        {
            return new OssClient(endPoint, accessKeyId, accessKeySecret,securityToken);
        }

        //1、设备登入
        public bool DeviceLogin(string mac, string ip, string dname, deviceLoginCompletedEventHandler callback)
        {
            // Stores the device identity and a UTC login timestamp before sending. The outcome
            // arrives only through deviceLoginCompleted; the return value is false on every path.
            try
            {
                this.ip = ip;
                this.mac = mac;
                deviceName = dname;
                loginTime = TimeHelper.GetTimeStamp(DateTime.UtcNow);
                // Removing before adding keeps one subscription per handler on the shared static
                // proxy, so repeated calls with the same handler do not fire it twice; removing a
                // handler that is absent does nothing.
                WebServiceModel.businessws.deviceLoginCompleted -= callback;
                WebServiceModel.businessws.deviceLoginCompleted += callback;
                WebServiceModel.businessws.deviceLoginAsync(DesHelper.Encrypt3DES(mac), ip, deviceName, loginTime,loginTimeSpecified);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("WebClientModel.cs-DeviceLogin:", ex);
            }

            return false;
        }

        //2、设备登出
        public bool DeviceLogout(deviceLogoutCompletedEventHandler callback,DateTime time)
        {
            // Sends the stored mac and onlineId with the given time as a timestamp; the answer
            // comes through the handler, and the result is false on every path.
            try
            {
                logoutTime = TimeHelper.GetTimeStamp(time);
                WebServiceModel.businessws.deviceLogoutCompleted -= callback;
                WebServiceModel.businessws.deviceLogoutCompleted += callback;
                WebServiceModel.businessws.deviceLogoutAsync(DesHelper.Encrypt3DES(this.mac), onlineId, onlineIdSpecified, logoutTime, logoutTimeSpecified);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("WebClientModel.cs-DeviceLogout:", ex);
            }

            return false;
        }
        /// <summary>
        /// Blocking overload: waits for the reply within the proxy's 5000 ms timeout. It returns
        /// true only when the reply code is "200"; a timeout or parse error is logged and yields
        /// false.
        /// </summary>
        public bool DeviceLogout(DateTime logouttime)
        {
            try
            {
                logoutTime = TimeHelper.GetTimeStamp(logouttime);
                string jsonstr = WebServiceModel.businessws.deviceLogout(DesHelper.Encrypt3DES(this.mac), onlineId, onlineIdSpecified, logoutTime, logoutTimeSpecified);
                if (JsonHelper.Instance().GetRetByJstring(jsonstr).code == "200")
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("WebClientModel.cs-DeviceLogout2:", ex);
            }
            return false;
        }
        //3、获取短信验证码
        public bool GetCode(string phoneNum, getSmsCodeCompletedEventHandler callback)
        {
            // Only the phone number goes out; the code arrives in the handler, and the return
            // value is false on every path.
            try
            {
                userPhone = phoneNum;
                WebServiceModel.userws.getSmsCodeCompleted -= callback;
                WebServiceModel.userws.getSmsCodeCompleted += callback;
                WebServiceModel.userws.getSmsCodeAsync(phoneNum);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("WebClientModel.cs-GetCode:", ex);
            }

            return false;
        }

        //4、注册
        public bool Register(string phone,string code,string pass, registerByPhoneNumCompletedEventHandler callback)
        {
            // When the phone is null or whitespace no request is sent and the handler never fires,
            // yet the result is false either way, so the caller cannot tell the two cases apart.
            try
            {
                userPhone = phone;
                smsCode = code;
                userPass = pass;

                if (!string.IsNullOrWhiteSpace(userPhone))
                {
                    WebServiceModel.userws.registerByPhoneNumCompleted -= callback;
                    WebServiceModel.userws.registerByPhoneNumCompleted += callback;
                    // The proxy takes the password before the SMS code, the reverse of this
                    // method's parameter order.
                    WebServiceModel.userws.registerByPhoneNumAsync(userPhone, userPass, smsCode);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("WebClientModel.cs-Register:", ex);
            }

            return false;
        }

        //5、密码登入
        public bool LoginByPass(string phone, string pass, loginByPwdCompletedEventHandler callback)
        {
            // True means only that the request was sent, not that the login succeeded; a blank mac
            // returns false with nothing sent.
            try
            {
                userPhone = phone;
                userPass = pass;
                if (!string.IsNullOrWhiteSpace(mac))
                {

                    WebServiceModel.userws.loginByPwdCompleted -= callback;
                    WebServiceModel.userws.loginByPwdCompleted += callback;
                    WebServiceModel.userws.loginByPwdAsync(phone, pass, DesHelper.Encrypt3DES(this.mac));
                    return true;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("WebClientModel.cs-LoginByPass:", ex);
            }

            return false;
        }

        //5、验证码登入
        public bool LoginByCode(string phone, string code, loginBySmsCompletedEventHandler callback)
        {
            // Same shape as LoginByPass, with the SMS code in place of the password.
            try
            {
                userPhone = phone;
                smsCode = code;
                if (!string.IsNullOrWhiteSpace(mac))
                {
                    WebServiceModel.userws.loginBySmsCompleted -= callback;
                    WebServiceModel.userws.loginBySmsCompleted += callback;
                    WebServiceModel.userws.loginBySmsAsync(phone, code, DesHelper.Encrypt3DES(this.mac));
                    return true;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("WebClientModel.cs-LoginByCode:", ex);
            }

            return false;
        }

        //5、（token bool）修改用户手机号
        public bool ModifyUserPhone(string newPhone, string code, modifyUserPhoneCompletedEventHandler callback)
        {
            // Uses the stored token; it returns false even after the request is sent, so success
            // is known only from the handler.
            try
            {
                WebServiceModel.userws.modifyUserPhoneCompleted -= callback;
                WebServiceModel.userws.modifyUserPhoneCompleted += callback;
                WebServiceModel.userws.modifyUserPhoneAsync(newPhone, this.token, code);
                return false;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("WebClientModel.cs-ModifyUserPhone:", ex);
            }
            return false;
        }


        //5、修改密码
        public bool ModifyPass(string phone, string code, string pass, modifyPwdCompletedEventHandler callback)
        {
            // Mirrors Register: a blank phone sends nothing, and every path returns false.
            try
            {
                userPhone = phone;
                smsCode = code;
                userPass = pass;

                if (!string.IsNullOrWhiteSpace(userPhone))
                {
                    WebServiceModel.userws.modifyPwdCompleted -= callback;
                    WebServiceModel.userws.modifyPwdCompleted += callback;
                    WebServiceModel.userws.modifyPwdAsync(userPhone, userPass, smsCode);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("WebClientModel.cs-ModifyPass:", ex);
            }

            return false;
        }

        //6、（token）获取用户信息
        public ret_data_user GetUserInfo(getUserInfoCompletedEventHandler callback)
        {
            // Always returns null; the user data reaches the caller only through the handler.
            try
            {
                WebServiceModel.userws.getUserInfoCompleted -= callback;
                WebServiceModel.userws.getUserInfoCompleted += callback;
                WebServiceModel.userws.getUserInfoAsync(token);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("WebClientModel.cs-GetUserInfo:", ex);
            }

            return null;
        }

        //6、（token）修改用户信息
        public bool ModifyUserInfo(ret_data_user user, modifyUserInfoCompletedEventHandler callback)
        {
            // Copies the editable fields of the given user into a modifyUserVO. A null user throws
            // inside the try, which is logged and yields false.
            try
            {
                modifyUserVO mu = new modifyUserVO();
                mu.userAddress = user.userAddress;
                mu.userArea = user.userArea;
                mu.userAreaId = user.userAreaId;
                // Without these flags the area id and user id would be left out of the serialized
                // request.
                mu.userAreaIdSpecified = true;
                mu.userCity = user.userCity;
                mu.userId = user.id;
                mu.userIdSpecified = true;
                mu.userName = user.userName;
                mu.userProvince = user.userProvince;

                WebServiceModel.userws.modifyUserInfoCompleted -= callback;
                WebServiceModel.userws.modifyUserInfoCompleted += callback;
                WebServiceModel.userws.modifyUserInfoAsync(mu, this.token, mac);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("WebClientModel.cs-ModifyUserInfo:", ex);
            }

            return false;
        }

        //7、（mac）获取文件上传token
        public bool GetToken()
        {
            // Requests temporary upload credentials. On code "200" it parses r.data and overwrites
            // the bucket, endpoint and keys in order, so a reply with no authInfo changes the
            // bucket and endpoint and then fails to false. A blank mac skips to the final false.
            try
            {
                if (!string.IsNullOrWhiteSpace(mac))
                {
                    string json = WebServiceModel.businessws.getUploadToken(DesHelper.Encrypt3DES(this.mac));
                    ret r = Singleton<JsonHelper>.Instance().GetRetByJstring(json);
                    if (r.code == "200")
                    {
                        ret_data_getFileToken token = Singleton<JsonHelper>.Instance().GetObjectByJstring<ret_data_getFileToken>(r.data);
                        fileBucket = token.bucket;
                        endPoint = token.endpoint;
                        accessKeyId = token.authInfo.accessKeyId;
                        accessKeySecret = token.authInfo.accessKeySecret;
                        expiration = token.authInfo.expiration;
                        securityToken = token.authInfo.securityToken;
                        return true;
                    }
                    else
                        return false;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("WebClientModel.cs-GetToken1:", ex);
            }

            return false;
        }
        /// <summary>
        /// Only sends the request: this overload stores no credentials, so the caller's handler
        /// must apply them before osscli can use them. True means sent.
        /// </summary>
        public bool GetToken(getUploadTokenCompletedEventHandler callback)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(mac))
                {
                    WebServiceModel.businessws.getUploadTokenCompleted -=callback;
                    WebServiceModel.businessws.getUploadTokenCompleted += callback;
                    WebServiceModel.businessws.getUploadTokenAsync(DesHelper.Encrypt3DES(this.mac));
                    return true;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("WebClientModel.cs-GetToken2:", ex);
            }

            return false;
        }

        /// <summary>
        /// Rewinds first so a stream just written, with its position at the end, uploads from the
        /// start; a stream that cannot seek throws and yields false. The Content-Disposition header
        /// names localFileName as the download file name.
        /// </summary>
        public bool UploadThumbNail(System.IO.Stream stream,string staticFileName,string localFileName)
        {
            try
            {
                jpgFileName = staticFileName;
                ObjectMetadata metadata = new ObjectMetadata();
                metadata.ContentDisposition = "attachment;filename=" + localFileName;
                stream.Seek(0, SeekOrigin.Begin);
                osscli().PutObject(fileBucket, jpgFileName, stream, metadata);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("WebClientModel.cs-UploadThumbNail:", ex);
                return false;
            }
        }

        /// <summary>
        /// Same upload from a file path, but an exception yields false without being logged.
        /// </summary>
        public bool UploadThumbNail(string nailPath, string staticFileName, string localFileName)
        {
            try
            {
                jpgFileName = staticFileName;
                ObjectMetadata metadata = new ObjectMetadata();
                metadata.ContentDisposition = "attachment;filename=" + localFileName;
                osscli().PutObject(fileBucket, jpgFileName, nailPath,metadata);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        //10、（fileToken）上传文件（图片 视频）
        public bool UploadJPGFile(string jpgpath,string staticFileName,string localFileName)
        {
            // Identical to the path overload of UploadThumbNail.
            try
            {
                jpgFileName = staticFileName;
                ObjectMetadata metadata = new ObjectMetadata();
                metadata.ContentDisposition = "attachment;filename=" + localFileName;
                osscli().PutObject(fileBucket, jpgFileName, jpgpath,metadata);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        //10、（fileToken）上传文件（图片 视频）
        public void UploadJPGFile(string jpgpath, string staticFileName, string localFileName, EventHandler<StreamTransferProgressArgs> callback)
        {
            // Blocks until the upload ends and returns nothing; errors are only logged, so the
            // caller learns the outcome solely through the progress handler.
            try
            {
                jpgFileName = staticFileName;
                ObjectMetadata metadata = new ObjectMetadata();
                metadata.ContentDisposition = "attachment;filename=" + localFileName;
                // Opened for reading only, so a read-only file or one that another reader holds
                // still uploads.
                using (var fs = File.OpenRead(jpgpath))
                {
                    var putObjectRequest = new PutObjectRequest(fileBucket, jpgFileName, fs, metadata);
                    putObjectRequest.StreamTransferProgress -= callback;
                    putObjectRequest.StreamTransferProgress += callback;
                    osscli().PutObject(putObjectRequest);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("WebClientModel.cs-UploadJPGFile:", ex);

            }
        }
        //10、（fileToken）上传文件（图片 视频）
        public void UploadMp4File(string mp4path, string staticFileName, string localFileName, EventHandler<StreamTransferProgressArgs> callback)
        {
            // Returns at once while the upload runs on a pool thread; exceptions stay inside the
            // task and are only logged.
            System.Threading.Tasks.Task.Factory.StartNew(() => {
                try
                {
                    // The shared field only records the last name; the request takes this call's
                    // own name, so two uploads at once keep their keys.
                    mp4FileName = staticFileName;
                    ObjectMetadata metadata = new ObjectMetadata();
                    metadata.ContentDisposition = "attachment;filename=" + localFileName;
                    using (var fs = File.OpenRead(mp4path))
                    {
                        var putObjectRequest = new PutObjectRequest(fileBucket, staticFileName, fs, metadata);

                        putObjectRequest.StreamTransferProgress -= callback;
                        putObjectRequest.StreamTransferProgress += callback;

                        osscli().PutObject(putObjectRequest);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("WebClientModel.cs-UploadMp4File:", ex);
                }
                
            });

        }
        //12、（fileToken）上传文件信息
        public bool UploadFileInfo(string staticFileName, string staticFileImgName, string type, long fileSize, string token)
        {
            // Records an uploaded object with the business service: encrypted mac, object key,
            // current fileBucket, thumbnail key, type and size, with the token taken from the
            // parameter rather than the field. True only on code "200".
            try
            {
                string json = WebServiceModel.businessws.uploadFileInfo(DesHelper.Encrypt3DES(this.mac), staticFileName, fileBucket, staticFileImgName, type, fileSize, fileSizeSpecified, token);
                if (Singleton<JsonHelper>.Instance().GetRetByJstring(json).code == "200")
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("WebClientModel.cs-UploadFileInfo:", ex);
            }
            return false;
        }
        //13、查询文件列表
        public ret_data_listFiles ListFiles(string nameLike, string type, int size, int no)
        {
            // Returns null when the code is not "200", when the call fails, or when the data
            // cannot be parsed; the inner catch logs parse errors apart from call errors.
            try
            {
                string json = WebServiceModel.businessws.listFiles(this.token, this.mac, type, nameLike, size, no);
                ret listRet = Singleton<JsonHelper>.Instance().GetRetByJstring(json);
                if (listRet.code == "200")
                {
                    try
                    {
                        return Singleton<JsonHelper>.Instance().GetObjectByJstring<ret_data_listFiles>(listRet.data);
                    }
                    catch(Exception ex)
                    {
                        LogHelper.WriteLog("WebClientModel.cs-ListFiles1:", ex);
                    }
                    
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("WebClientModel.cs-ListFiles2:", ex);
            }

            return null;
        }
        //下载文件
        public void DownloadFile(ret_data_listFiles_listitem file, string path, string name, EventHandler<StreamTransferProgressArgs> callback)
        {
            // The download runs on a pool thread and returns at once; errors are logged, and a
            // partly written file is deleted on failure.
            System.Threading.Tasks.Task.Factory.StartNew(() => {
                // Set only once the target file is open, so a failure before that, such as a
                // missing object, deletes nothing and leaves any existing file alone.
                bool created = false;
                try
                {
                    // Joins with a backslash: a folder "C:\dl" and name "a.jpg" give
                    // "C:\dl\a.jpg".
                    path = path + "\\" + name;
                    GetObjectRequest getObjectRequest = new GetObjectRequest(file.fileBucket, file.fileName);

                    getObjectRequest.StreamTransferProgress -= callback;
                    getObjectRequest.StreamTransferProgress += callback;

                    using (Stream stream = osscli().GetObject(getObjectRequest).Content)
                    {
                        using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
                        {
                            created = true;
                            // Copies in 1 MiB blocks until Read returns 0 at the end of the
                            // object.
                            byte[] buffer = new byte[1024 * 1024];
                            int r = 0;
                            while ((r = stream.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                fs.Write(buffer, 0, r);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("WebClientModel.cs-DownloadFile1:", ex);
                    if (created)
                    {
                        File.Delete(path);
                    }
                }
            });


        }

        /// <summary>
        /// Blocking overload that takes the name from the last '/'-separated segment of the key, so
        /// "a/b/c.mp4" gives "c.mp4". It appends that name with no separator, so the path must end
        /// with one, such as "D:\dl\". Unlike the overload above, a failure leaves whatever was
        /// written.
        /// </summary>
        public void DownloadFile(ret_data_listFiles_listitem file, string path)
        {
            try
            {
                string[] strs = file.fileName.Split('/');
                string name = strs[strs.Length - 1];
                path = path + name;
                using (Stream stream = osscli().GetObject(file.fileBucket, file.fileName).Content)
                {
                    using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
                    {
                        byte[] buffer = new byte[1024 * 1024];
                        int r = 0;
                        while ((r = stream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            fs.Write(buffer, 0, r);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("WebClientModel.cs-DownloadFile:", ex);
            }

        }
        //15、查询app最新版本
        public ret_data_version GetLatestVersion(string versionLine)
        {
            // Returns the parsed version data only on code "200"; any other code or an exception
            // gives null.
            try
            {
                string json = WebServiceModel.businessws.getLastVision(versionLine);
                ret r = Singleton<JsonHelper>.Instance().GetRetByJstring(json);
                if (r.code == "200")
                {
                    return Singleton<JsonHelper>.Instance().GetObjectByJstring<ret_data_version>(r.data);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("WebClientModel.cs-GetLatestVersion:", ex);
            }
            return null;
        }
    }

    /// <summary>
    /// The two proxies are static, so every caller in the process shares them and their event
    /// subscriptions. Their 5000 ms timeout bounds each blocking call.
    /// </summary>
    public class WebServiceModel
    {
        public static UserWSImpl userws = new UserWSImpl() { Timeout = 5000 };
        public static BusinessWSImpl businessws = new BusinessWSImpl() { Timeout = 5000 };

        public WebServiceModel()
        {
        }
    }
}
