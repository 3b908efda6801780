using System;

namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// Per用户类型的Monitor及Console配置
    /// </summary>
    /// <remarks>用户标识及配置信息封装在一个DTO中</remarks>
    [Serializable]
    public class RobotConfigurationPerUserDto
    {
        /// <summary>
        /// 用户信息
        /// </summary>
        [Obsolete]
        public UserIdentityModel UserInfo { get; set; }
        /// <summary>
        /// 用户配置
        /// </summary>
        public RobotConfigurationDto Config { get; set; }
    }
}
