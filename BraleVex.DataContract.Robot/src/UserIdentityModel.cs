/*
 * Obsolete pairing of a Windows account user name with its SID.
 */
using System;

namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// 账户用户名和SID的结合体
    /// </summary>
    [Serializable]
    [Obsolete]
    public class UserIdentityModel
    {
        /// <summary>
        /// 账户的用户名
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 账户SID
        /// </summary>
        public string Sid { get; set; }

        /// <summary>
        /// Leaves both values null, so IsValid is false until they are set.
        /// </summary>
        public UserIdentityModel()
        {
        }
        /// <summary>
        /// Stores both values unvalidated; in IsValid, whitespace-only values count as missing.
        /// </summary>
        public UserIdentityModel(string userName, string sid)
        {
            this.UserName = userName;
            this.Sid = sid;
        }
        /// <summary>
        /// 是否有效的账户信息
        /// </summary>
        public bool IsValid => !string.IsNullOrWhiteSpace(this.UserName) && !string.IsNullOrWhiteSpace(this.Sid);
    }
}
