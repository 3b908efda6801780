using System.Collections.Generic;
using BraleVex.DataContract.Console;

namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// 登录控制台的用户实体
    /// </summary>
    public class ProxyConsoleUserDto
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        public string UserId { get; set; }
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
        /// 用户姓名
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 登录密码
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// 电子邮箱地址
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// 手机号
        /// </summary>
        public string PhoneNumber { get; set; }

        /// <summary>
        /// 头像的URL
        /// </summary>
        public string AvatarUrl { get; set; }

        /// <summary>
        /// 扩展字符串表（用于存储租户ID，如果是多租户则必填，如果是单租户则选填）
        /// 用于标识谁是Tenant，谁是OrganizationUser
        /// </summary>
        public Dictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();
    }
}
