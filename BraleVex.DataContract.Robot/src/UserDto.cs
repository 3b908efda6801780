using System;

namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// 用户信息
    /// </summary>
    [Serializable]
    public class UserDto
    {
        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 登录密码
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Prints only the user name so the password never shows up in logs.
        /// </summary>
        public override string ToString() => $"User UserName:{UserName}";
    }
}
