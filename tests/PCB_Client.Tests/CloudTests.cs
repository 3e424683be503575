/*
 * Drives account, device, file and version calls through WebClientModel and the generated proxies
 * against the cloud process from CloudFixture, reading SMS codes and messages back from its data
 * folder. Call turns each asynchronous proxy call into a blocking one that returns the parsed
 * reply. Most tests first register a random phone and log in, which also brings the simulated
 * device online. The WebClientModel and JsonHelper singletons are shared by all tests, so any test
 * that changes token or mac puts the old value back. TimeStampTests changes the process time zone
 * and runs in its own non-parallel collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Aliyun.OSS;
using PCB_Client.Models;
using PCB_Client.WebService;
using Xunit;

namespace PCB_Client.Tests
{
    /// <summary>
    /// Jobs 27-38, 45/46 and 51 through WebClientModel and the proxy calls the views make, against
    /// the cloud stand-in.
    /// </summary>
    [Collection("cloud")]
    public class CloudTests
    {
        /// <summary>
        /// The device address that DeviceLogin sends for the simulated device.
        /// </summary>
        private const string Mac = "0A-1B-2C-3D-4E-5F";
        private readonly CloudFixture cloud;
        /// <summary>
        /// Singletons shared with the program and with every test, so token, mac and onlineId set
        /// here carry over into later tests.
        /// </summary>
        private readonly WebClientModel web = Singleton<WebClientModel>.Instance();
        private readonly JsonHelper json = Singleton<JsonHelper>.Instance();

        public CloudTests(CloudFixture cloud)
        {
            this.cloud = cloud;
        }

        /// <summary>Starts an async call and waits for the reply its completion handler gets.</summary>
        private ret Call(Action<Action<WSCompletedEventArgs>> start)
        {
            // The callback runs on another thread. Reading e.Result can throw when the call
            // failed, so the exception is kept and asserted on the test thread, where a failed
            // assertion stops the test.
            string result = null;
            Exception error = null;
            var done = new ManualResetEventSlim();
            start(e =>
            {
                try { result = e.Result; } catch (Exception ex) { error = ex; }
                done.Set();
            });
            // Allows 20 seconds for a reply before failing.
            Assert.True(done.Wait(20000), "no reply");
            Assert.Null(error);
            return json.GetRetByJstring(result);
        }

        /// <summary>Logs the simulated device in, as MainViewModel.onDeviceLogin does.</summary>
        private void DeviceOnline()
        {
            ret login = Call(cb => web.DeviceLogin(Mac, "127.0.0.1", "PCB", (s, e) => cb(e)));
            Assert.Equal("200", login.code);
            // The reply's data is itself a JSON string, which is parsed a second time to get
            // onlineId.
            web.onlineId = Convert.ToInt64(json.GetObjectByJstring<ret_data_deviceLogin>(login.data).onlineId);
        }

        /// <summary>Asks for an SMS code and reads it from the stand-in's outbox.</summary>
        private string SmsCode(string phone)
        {
            Assert.Equal("200", Call(cb => web.GetCode(phone, (s, e) => cb(e))).code);
            // Each request overwrites phone.txt, so this reads the code just issued.
            return File.ReadAllText(Path.Combine(cloud.DataDir, "outbox", phone + ".txt"));
        }

        private ret LoginByPass(string phone, string pass)
        {
            return Call(cb => web.LoginByPass(phone, pass, (s, e) => cb(e)));
        }

        /// <summary>Registers a new account and logs in with its password, as LoginView does; returns the phone.</summary>
        private string RegisterAndLogin(string pass = "abc123")
        {
            // "13" plus nine random digits gives an 11-digit number, so each test almost surely
            // gets an unregistered phone.
            string phone = "13" + new Random().Next(100000000, 999999999);
            DeviceOnline();
            // SmsCode runs inside the lambda and finishes its own round trip before Register is
            // sent.
            Assert.Equal("200", Call(cb => web.Register(phone, SmsCode(phone), pass, (s, e) => cb(e))).code);
            ret login = LoginByPass(phone, pass);
            Assert.Equal("200", login.code);
            // Later calls such as GetUserInfo and UploadFileInfo use this token.
            web.token = login.data;
            return phone;
        }

        private static string TempFile(string name, int size)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + name);
            // The bytes repeat every 256 positions; for example, i = 37 gives 259, stored as 3.
            File.WriteAllBytes(path, Enumerable.Range(0, size).Select(i => (byte)(i * 7)).ToArray());
            return path;
        }

        [Fact]
        public void DeviceLogsInAndOut()
        {
            DeviceOnline();

            Assert.True(web.DeviceLogout(DateTime.Now));
            // Logging out a second time is expected to report false.
            Assert.False(web.DeviceLogout(DateTime.Now));
        }

        [Fact]
        public void RegisterWithTheSmsCodeThenLogInByPassword()
        {
            string phone = RegisterAndLogin("abc123");

            Assert.False(string.IsNullOrEmpty(web.token));
            ret wrong = LoginByPass(phone, "nope12");
            Assert.NotEqual("200", wrong.code);
            // The failure message is expected to hold exactly two texts joined by '#'.
            Assert.Equal(2, wrong.message.Split('#').Length);
        }

        [Fact]
        public void LogInBySmsCode()
        {
            string phone = RegisterAndLogin();
            string code = SmsCode(phone);

            // Chooses a six-digit code that differs from the real one: when the real code is
            // "000000" it sends "000001", otherwise "000000".
            ret wrong = Call(cb => web.LoginByCode(phone, code == "000000" ? "000001" : "000000", (s, e) => cb(e)));
            Assert.NotEqual("200", wrong.code);
            // A fresh code is requested so the login does not depend on what the wrong attempt did
            // to the first one.
            ret login = Call(cb => web.LoginByCode(phone, SmsCode(phone), (s, e) => cb(e)));
            Assert.Equal("200", login.code);
            // Each login is expected to issue a new token.
            Assert.NotEqual(web.token, login.data);
        }

        [Fact]
        public void LoginWithoutDeviceMacSendsNothing()
        {
            string mac = web.mac;
            // With an empty mac both calls return false and send nothing; the one-second wait
            // gives a stray reply time to arrive.
            web.mac = "";
            bool replied = false;
            try
            {
                Assert.False(web.LoginByPass("13800000000", "abc123", (s, e) => replied = true));
                Assert.False(web.LoginByCode("13800000000", "123456", (s, e) => replied = true));
                Thread.Sleep(1000);
                Assert.False(replied);
            }
            finally
            {
                web.mac = mac;
            }
        }

        [Fact]
        public void RecoverThePassword()
        {
            string phone = RegisterAndLogin("old123");

            // The arguments go in the order phone, code, new password.
            Assert.Equal("200", Call(cb => web.ModifyPass(phone, SmsCode(phone), "new456", (s, e) => cb(e))).code);
            Assert.NotEqual("200", LoginByPass(phone, "old123").code);
            Assert.Equal("200", LoginByPass(phone, "new456").code);
        }

        [Fact]
        public void ViewAndEditPersonalInfo()
        {
            string phone = RegisterAndLogin();
            ret info = Call(cb => web.GetUserInfo((s, e) => cb(e)));
            Assert.Equal("200", info.code);
            ret_data_user user = json.GetObjectByJstring<ret_data_user>(info.data);
            Assert.Equal(phone, user.userPhone);

            user.userName = "Li Lei";
            user.userAddress = "No. 1 Road";
            // The fetched object is sent back, so it keeps the userId that the service compares
            // with the token's account before changing anything.
            Assert.Equal("200", Call(cb => web.ModifyUserInfo(user, (s, e) => cb(e))).code);
            user = json.GetObjectByJstring<ret_data_user>(Call(cb => web.GetUserInfo((s, e) => cb(e))).data);
            Assert.Equal("Li Lei", user.userName);
            Assert.Equal("No. 1 Road", user.userAddress);
        }

        [Fact]
        public void LogoutEndsTheToken()
        {
            RegisterAndLogin();

            Assert.Equal("200", Call(cb =>
            {
                WebServiceModel.userws.logoutCompleted += (s, e) => cb(e);
                WebServiceModel.userws.logoutAsync(web.token);
            }).code);
            // After logout the same token must be refused.
            Assert.NotEqual("200", Call(cb => web.GetUserInfo((s, e) => cb(e))).code);
        }

        [Fact]
        public void UnbindTheDevice()
        {
            RegisterAndLogin();
            ret Unbind() => Call(cb =>
            {
                WebServiceModel.userws.unbindDeviceCompleted += (s, e) => cb(e);
                WebServiceModel.userws.unbindDeviceAsync(web.token, web.mac);
            });

            // Logging in bound this device to the account, so the first unbind succeeds; the
            // second finds the binding already cleared and gets a non-200 reply.
            Assert.Equal("200", Unbind().code);
            Assert.NotEqual("200", Unbind().code);
        }

        [Fact]
        public void LeaveAMessage()
        {
            string phone = RegisterAndLogin();

            Assert.Equal("200", Call(cb =>
            {
                WebServiceModel.userws.leaveAMessageCompleted += (s, e) => cb(e);
                WebServiceModel.userws.leaveAMessageAsync(web.token, phone, "The image flickers");
            }).code);
            // The service appends each message to messages.txt as one JSON line.
            Assert.Contains("The image flickers", File.ReadAllText(Path.Combine(cloud.DataDir, "messages.txt")));
        }

        [Fact]
        public void UploadListAndDownloadAFile()
        {
            RegisterAndLogin();
            Assert.True(web.GetToken());
            string jpg = TempFile(".jpg", 200000);
            // The GUID makes the key unique, so the listing below can match this file alone.
            string key = "pic/Pic_" + Guid.NewGuid().ToString("N") + ".jpg";
            Assert.True(web.UploadJPGFile(jpg, key, "Pic_a.jpg"));
            Assert.True(web.UploadThumbNail(new MemoryStream(new byte[] { 1, 2, 3 }), key + ".thumb", "thumb.jpg"));
            Assert.True(web.UploadFileInfo(key, key + ".thumb", web.JPG_TYPE, 200000, web.token));

            // Skipping the 4-character "pic/" gives "Pic_" plus the first 8 GUID characters; for
            // example, "pic/Pic_0123456789ab…" searches for "Pic_01234567".
            ret_data_listFiles files = web.ListFiles(key.Substring(4, 12), web.JPG_TYPE, 20, 1);
            Assert.Equal(1, files.total);
            Assert.Equal(key, files.list[0].fileName);
            Assert.Equal(200000, files.list[0].fileSize);
            Assert.Equal(0, web.ListFiles(key.Substring(4, 12), web.MP4_TYPE, 20, 1).total);

            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(dir);
            web.DownloadFile(files.list[0], dir);
            // The download lands at dir plus the key without its "pic/" prefix.
            Assert.Equal(File.ReadAllBytes(jpg), File.ReadAllBytes(dir + key.Substring(4)));

            // A picture that another reader holds open still uploads.
            using (File.OpenRead(jpg))
            {
                long sent = 0;
                web.UploadJPGFile(jpg, key, "Pic_a.jpg", (s, e) => sent = e.TransferredBytes);
                // Checked right after the call, so the test relies on the upload being finished
                // when UploadJPGFile returns.
                Assert.Equal(200000, sent);
            }
        }

        [Fact]
        public void UploadAVideoWithProgress()
        {
            RegisterAndLogin();
            Assert.True(web.GetToken());
            string mp4 = TempFile(".mp4", 300000);
            string key = "rec/Rec_" + Guid.NewGuid().ToString("N") + ".mp4";
            var done = new ManualResetEventSlim();
            long transferred = 0;
            web.UploadMp4File(mp4, key, "Rec_a.mp4", (s, e) =>
            {
                transferred = e.TransferredBytes;
                // The upload is done when progress reports 100 percent, and the last reported byte
                // count must equal the file size.
                if (e.PercentDone == 100) done.Set();
            });

            Assert.True(done.Wait(20000));
            Assert.Equal(300000, transferred);
        }

        [Fact]
        public void ListFilesWithABadTokenGivesNull()
        {
            RegisterAndLogin();
            string token = web.token;
            web.token = "bad";
            try
            {
                // An unknown token makes ListFiles return null rather than an empty list; the
                // finally puts the real token back.
                Assert.Null(web.ListFiles("", web.JPG_TYPE, 20, 1));
            }
            finally
            {
                web.token = token;
            }
        }

        [Fact]
        public void CheckForANewVersionAndDownloadIt()
        {
            DeviceOnline();
            Assert.True(web.GetToken());
            string zip = TempFile(".zip", 150000);
            // Puts the package into the service's object store directly, under bucket "release"
            // and the path the version record names.
            new OssClient(web.endPoint, "", "", "").PutObject("release", "app/ShortCam@7", zip, new ObjectMetadata());
            // Two records for line "PCB", a type 0 at version 7 and a type 2 at version 40; the
            // test expects them as softVision and firmVision.
            File.WriteAllText(Path.Combine(cloud.DataDir, "versions.json"),
                "[{\"line\":\"PCB\",\"id\":1,\"type\":0,\"visionCode\":7,\"visionName\":\"1.0.7\",\"fileBucket\":\"release\",\"filePath\":\"app/ShortCam@7\"}," +
                "{\"line\":\"PCB\",\"id\":2,\"type\":2,\"visionCode\":40,\"visionName\":\"X_1.2.40\",\"fileBucket\":\"release\",\"filePath\":\"fw/X@40\"}]");

            ret r = Call(cb =>
            {
                WebServiceModel.businessws.getLastVisionCompleted += (s, e) => cb(e);
                WebServiceModel.businessws.getLastVisionAsync("PCB");
            });
            ret_data_getLastestVersion versions = json.GetObjectByJstring<ret_data_getLastestVersion>(r.data);
            Assert.Equal(7, versions.softVision.visionCode);
            Assert.Equal(40, versions.firmVision.visionCode);

            var item = new ret_data_listFiles_listitem { fileBucket = versions.softVision.fileBucket, fileName = versions.softVision.filePath };
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var done = new ManualResetEventSlim();
            web.DownloadFile(item, dir, "ShortCam_7.zip", (s, e) => { if (e.PercentDone == 100) done.Set(); });
            Assert.True(done.Wait(20000));
            // Gives the download time to finish writing and close the file after the 100 percent
            // event, before the bytes are compared.
            Thread.Sleep(500);
            Assert.Equal(File.ReadAllBytes(zip), File.ReadAllBytes(Path.Combine(dir, "ShortCam_7.zip")));

            // A download that breaks off leaves no partial file that looks complete.
            bool broke = false;
            // The handler throws on the first progress event. The loop waits up to about 10
            // seconds, polling every 100 ms, until the handler has run and broken.zip no longer
            // exists.
            web.DownloadFile(item, dir, "broken.zip", (s, e) => { broke = true; throw new IOException("connection lost"); });
            for (int i = 0; i < 100 && (!broke || File.Exists(Path.Combine(dir, "broken.zip"))); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(broke);
            Assert.False(File.Exists(Path.Combine(dir, "broken.zip")));
        }

        [Fact]
        public void ServerNoticeIsFetchedAndDownloaded()
        {
            byte[] html = Encoding.UTF8.GetBytes("<html><body>Maintenance tonight</body></html>");
            new OssClient(web.endPoint, "", "", "").PutObject("notify-bucket", "n/12.html", new MemoryStream(html), new ObjectMetadata());
            File.WriteAllText(Path.Combine(cloud.DataDir, "notices.json"), "[{\"id\":11,\"content\":\"n/11.html\"},{\"id\":12,\"content\":\"n/12.html\"}]");

            string notice;
            using (var http = new System.Net.Http.HttpClient())
            {
                // Fetched over plain HTTP, because the notice endpoint is not a SOAP call.
                notice = http.GetStringAsync(cloud.BaseUrl + "/CommonService/GetNotify").Result;
            }
            Assert.Contains("\"code\":200", notice);
            Assert.Contains("n/12.html", notice);
            var item = new ret_data_listFiles_listitem { fileBucket = "notify-bucket", fileName = "n/12.html" };
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var done = new ManualResetEventSlim();
            web.DownloadFile(item, dir, "1.html", (s, e) => { if (e.PercentDone == 100) done.Set(); });
            Assert.True(done.Wait(20000));
            Thread.Sleep(500);
            Assert.Equal(html, File.ReadAllBytes(Path.Combine(dir, "1.html")));
        }
    }

    /// <summary>
    /// DisableParallelization keeps this collection from running at the same time as any other,
    /// since the time zone it changes applies to the whole process.
    /// </summary>
    [CollectionDefinition("time zone", DisableParallelization = true)]
    public class TimeZoneCollection
    {
    }

    /// <summary>
    /// Device logout (job 30) and the cloud list times (job 27) on a machine east of UTC; runs
    /// alone, as it changes the process's time zone.
    /// </summary>
    [Collection("time zone")]
    public class TimeStampTests
    {
        [Fact]
        public void TimesAreUnixMillisecondsOutsideUtc()
        {
            string tz = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", "Asia/Shanghai");
            // ClearCachedData makes the next local-zone lookup read the zone again, so the new TZ
            // takes effect; the finally restores both.
            TimeZoneInfo.ClearCachedData();
            try
            {
                WebClientModel web = Singleton<WebClientModel>.Instance();
                long before = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                web.DeviceLogout(DateTime.Now);
                // logoutTime must be UTC Unix milliseconds; taking local time as UTC would be 8
                // hours, 28,800,000 ms, off in Shanghai.
                Assert.InRange(web.logoutTime, before, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
                // Unix time 0 is midnight UTC, which is 08:00 local time in UTC+8.
                Assert.Equal(new DateTime(1970, 1, 1, 8, 0, 0), TimeHelper.GetDateTime(0));
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", tz);
                TimeZoneInfo.ClearCachedData();
            }
        }
    }
}
