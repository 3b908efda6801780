using System.Collections.Generic;

namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// Console login request; the password is carried in plain text and SavePassword decides
    /// whether it is kept.
    /// </summary>
    public class ProxyConsoleLoginRequest
    {
        /// <summary>
        /// Api接口的地址
        /// </summary>
        public string ApiUrl { get; set; }

        /// <summary>
        /// 授权服务接口的地址
        /// </summary>
        public string AuthenticationUrl { get; set; }

        /// <summary>
        /// 账户名
        /// </summary>
        public string Account { get; set; }

        /// <summary>
        /// 登录密码
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// 是否保存密码
        /// </summary>
        public bool SavePassword { get; set; }

        /// <summary>
        /// 扩展字符串表（目前包含租户ID：租户ID、是否采用http：useHttp(值是 0 或 1)
        /// </summary>
        public Dictionary<string, string> Properties { get; set; }

        /// <summary>
        /// dgs-console版本号
        /// </summary>
        public string ConsoleVersion { get; set; }

        /// <summary>
        /// 会话ID
        /// </summary>
        public string SessionId { get; set; }
    }
}
