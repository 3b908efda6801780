using System;
using Velrirex.Robot.Common;

namespace Velrirex.Robot.Service.Abstractions.Model
{
    /// <summary>
    /// Settings used to start the console connection.
    /// </summary>
    public class ConsoleProxyStartupConfig
    {
        /// <summary>
        /// 连接字符串
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// 是否绑定
        /// </summary>
        public bool IsBound { get; set; }

        /// <summary>
        /// SKU
        /// </summary>
        public Sku Sku { get; set; }

        /// <summary>
        /// 机器人名称
        /// </summary>
        public string RobotName { get; set; }

        /// <summary>
        /// 版本
        /// </summary>
        public ConsoleVersion Version { get; set; }

        /// <summary>
        /// 心跳间隔(ms)
        /// </summary>
        public int HeartbeatInterval { get; set; } = 5000;
    }
}
