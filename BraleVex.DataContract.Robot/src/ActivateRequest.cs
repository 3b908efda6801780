using System.Collections.Generic;
using BraleVex.DataContract.Robot.Enums;
using Velrirex.Robot.Common;

namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// 激活请求
    /// </summary>
    public class ActivateRequest
    {
        /// <summary>
        /// 许可证
        /// </summary>
        public string License { get; set; }

        /// <summary>
        /// 激活方式
        /// </summary>
        public ActivateTypes ActivateType { get; set; }

        public Sku Sku { get; set; }

        /// <summary>
        /// Console连接字符串
        /// </summary>
        public string ConnectionString { get; set; }

        public ConsoleVersion ConsoleVersion { get; set; }

        /// <summary>
        /// 扩展字符串表
        /// </summary>
        public Dictionary<string, string> Properties { get; set; }
    }
}
