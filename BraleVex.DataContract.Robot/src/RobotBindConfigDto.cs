using System;
using System.Collections.Generic;

namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// 机器人控制台绑定信息请求实体
    /// </summary>
    [Serializable]
    public class RobotBindConfigDto
    {
        /// <summary>
        /// 机器人ID
        /// </summary>
        public string Guid { get; set; }
        /// <summary>
        /// 控制台地址
        /// </summary>
        public string ConsoleUrl { get; set; }

        /// <summary>
        /// Guid and console URL only; ConnectionString and Properties stay out of the text so they
        /// never reach logs through ToString.
        /// </summary>
        public override string ToString()
        {
            return $"RobotInfo Guid:{Guid} ConsoleUrl:{ConsoleUrl}";
        }

        /// <summary>
        /// 控制台当前的版本(可能为null或Unknown)
        /// </summary>
        public string ConsoleVersion { get; set; }

        /// <summary>
        /// 数据库连接字符串
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// 扩展字符串表（目前包含租户ID：租户ID、是否采用http：useHttp(值是 0 或 1)
        /// </summary>
        public Dictionary<string, string> Properties { get; set; }
    }
}
