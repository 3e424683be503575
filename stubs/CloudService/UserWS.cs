// Part of the cloud stand-in (see Program.cs): the user service behind the client's UserWSImpl.
using System.ServiceModel;
using System.Text.Json;
using System.Xml.Serialization;

namespace CloudService
{
    [ServiceContract(Namespace = NS)]
    public interface IUserWS
    {
        const string NS = "http://service.pcb/";

        [OperationContract(Action = "getSmsCode")] string getSmsCode(string phone);
        [OperationContract(Action = "registerByPhoneNum")] string registerByPhoneNum(string phone, string pass, string code);
        [OperationContract(Action = "loginByPwd")] string loginByPwd(string phone, string pass, string mac);
        [OperationContract(Action = "loginBySms")] string loginBySms(string phone, string code, string mac);
        [OperationContract(Action = "modifyUserPhone")] string modifyUserPhone(string newPhone, string token, string code);
        [OperationContract(Action = "modifyPwd")] string modifyPwd(string phone, string pass, string code);
        [OperationContract(Action = "getUserInfo")] string getUserInfo(string token);
        [OperationContract(Action = "modifyUserInfo")] string modifyUserInfo(modifyUserVO user, string token, string mac);
        [OperationContract(Action = "logout")] string logout(string token);
        [OperationContract(Action = "unbindDevice")] string unbindDevice(string token, string mac);
        [OperationContract(Action = "leaveAMessage")] string leaveAMessage(string token, string phone, string content);
    }

    [XmlType(Namespace = IUserWS.NS)]
    public class modifyUserVO
    {
        public string userAddress { get; set; }
        public string userArea { get; set; }
        public int userAreaId { get; set; }
        public string userCity { get; set; }
        public int userId { get; set; }
        public string userName { get; set; }
        public string userProvince { get; set; }
    }

    public class UserWS : IUserWS
    {
        private static readonly string NoLogin = CloudState.Reply("401", "请先登录", "Please log in first");
        private static readonly string WrongCode = CloudState.Reply("402", "验证码错误", "Wrong verification code");
        private readonly CloudState state;

        public UserWS(CloudState state)
        {
            this.state = state;
        }

        public string getSmsCode(string phone)
        {
            if (string.IsNullOrWhiteSpace(phone) || !phone.All(char.IsDigit))
            {
                return CloudState.Reply("400", "手机号码格式错误", "Invalid phone number");
            }
            string code = Random.Shared.Next(0, 1000000).ToString("D6");
            lock (state.Gate)
            {
                state.SmsCodes[phone] = code;
            }
            string outbox = Path.Combine(state.DataDir, "outbox");
            Directory.CreateDirectory(outbox);
            File.WriteAllText(Path.Combine(outbox, phone + ".txt"), code);
            return CloudState.Ok();
        }

        public string registerByPhoneNum(string phone, string pass, string code)
        {
            lock (state.Gate)
            {
                if (string.IsNullOrEmpty(pass))
                {
                    return CloudState.Reply("400", "密码不能为空", "Password is empty");
                }
                if (state.Users.ContainsKey(phone ?? ""))
                {
                    return CloudState.Reply("403", "该手机号已注册", "Phone number already registered");
                }
                if (!state.TakeCode(phone, code))
                {
                    return WrongCode;
                }
                state.Users[phone] = new User
                {
                    id = (int)state.NextId(),
                    userPhone = phone,
                    userPass = pass,
                    createTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                };
                return CloudState.Ok();
            }
        }

        public string loginByPwd(string phone, string pass, string mac)
        {
            lock (state.Gate)
            {
                if (!state.Users.TryGetValue(phone ?? "", out User user) || user.userPass != pass)
                {
                    return CloudState.Reply("401", "手机号或密码错误", "Wrong phone number or password");
                }
                return Login(user, mac);
            }
        }

        public string loginBySms(string phone, string code, string mac)
        {
            lock (state.Gate)
            {
                if (!state.TakeCode(phone, code))
                {
                    return WrongCode;
                }
                if (!state.Users.TryGetValue(phone, out User user))
                {
                    return CloudState.Reply("404", "该手机号未注册", "Phone number not registered");
                }
                return Login(user, mac);
            }
        }

        /// <summary>A new token for the user; the device the client runs with is bound to the user.</summary>
        private string Login(User user, string encryptedMac)
        {
            string mac = CloudState.DecryptMac(encryptedMac);
            if (mac == null)
            {
                return CloudState.Reply("400", "设备无效", "Invalid device");
            }
            if (state.Devices.TryGetValue(mac, out Device device))
            {
                device.BoundPhone = user.userPhone;
            }
            string token = Guid.NewGuid().ToString("N");
            state.Tokens[token] = user.userPhone;
            return CloudState.Ok(token);
        }

        public string modifyUserPhone(string newPhone, string token, string code)
        {
            lock (state.Gate)
            {
                User user = state.UserOf(token);
                if (user == null)
                {
                    return NoLogin;
                }
                if (state.Users.ContainsKey(newPhone ?? ""))
                {
                    return CloudState.Reply("403", "该手机号已注册", "Phone number already registered");
                }
                if (!state.TakeCode(newPhone, code))
                {
                    return WrongCode;
                }
                state.Users.Remove(user.userPhone);
                foreach (var t in state.Tokens.Where(t => t.Value == user.userPhone).ToList())
                {
                    state.Tokens[t.Key] = newPhone;
                }
                user.userPhone = newPhone;
                state.Users[newPhone] = user;
                return CloudState.Ok();
            }
        }

        public string modifyPwd(string phone, string pass, string code)
        {
            lock (state.Gate)
            {
                if (!state.Users.TryGetValue(phone ?? "", out User user))
                {
                    return CloudState.Reply("404", "该手机号未注册", "Phone number not registered");
                }
                if (string.IsNullOrEmpty(pass))
                {
                    return CloudState.Reply("400", "密码不能为空", "Password is empty");
                }
                if (!state.TakeCode(phone, code))
                {
                    return WrongCode;
                }
                user.userPass = pass;
                return CloudState.Ok();
            }
        }

        public string getUserInfo(string token)
        {
            lock (state.Gate)
            {
                User user = state.UserOf(token);
                if (user == null)
                {
                    return NoLogin;
                }
                var info = JsonSerializer.SerializeToNode(user);
                info["userPass"] = "";
                return CloudState.Ok(info);
            }
        }

        public string modifyUserInfo(modifyUserVO vo, string token, string mac)
        {
            lock (state.Gate)
            {
                User user = state.UserOf(token);
                if (user == null)
                {
                    return NoLogin;
                }
                if (vo == null || vo.userId != user.id)
                {
                    return CloudState.Reply("403", "只能修改自己的信息", "Only your own information can be changed");
                }
                user.userName = vo.userName;
                user.userAddress = vo.userAddress;
                user.userArea = vo.userArea;
                user.userAreaId = vo.userAreaId;
                user.userCity = vo.userCity;
                user.userProvince = vo.userProvince;
                return CloudState.Ok();
            }
        }

        public string logout(string token)
        {
            lock (state.Gate)
            {
                return token != null && state.Tokens.Remove(token) ? CloudState.Ok() : NoLogin;
            }
        }

        public string unbindDevice(string token, string mac)
        {
            lock (state.Gate)
            {
                User user = state.UserOf(token);
                if (user == null)
                {
                    return NoLogin;
                }
                if (mac == null || !state.Devices.TryGetValue(mac, out Device device) || device.BoundPhone != user.userPhone)
                {
                    return CloudState.Reply("404", "设备未绑定到该账号", "The device is not bound to this account");
                }
                device.BoundPhone = null;
                return CloudState.Ok();
            }
        }

        public string leaveAMessage(string token, string phone, string content)
        {
            lock (state.Gate)
            {
                User user = state.UserOf(token);
                if (user == null)
                {
                    return NoLogin;
                }
                if (string.IsNullOrWhiteSpace(content))
                {
                    return CloudState.Reply("400", "留言不能为空", "The message is empty");
                }
                File.AppendAllText(Path.Combine(state.DataDir, "messages.txt"),
                    JsonSerializer.Serialize(new { user = user.userPhone, phone, content, time = DateTime.Now }) + Environment.NewLine);
                return CloudState.Ok();
            }
        }
    }
}
