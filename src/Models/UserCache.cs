namespace PCB_Client.Models
{
    /// <summary>
    /// 登录缓存，保存在 ConfigureFile.xml 的 UserSetting 中
    /// </summary>
    public class UserCache
    {
        public string Phone { get; set; }
        public string Password { get; set; }
        public string LogoutTime { get; set; }
        public string OnlineId { get; set; }
    }
}
