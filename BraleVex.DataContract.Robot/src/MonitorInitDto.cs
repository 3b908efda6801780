using System;

namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// Monitor进程初始化用的数据集合
    /// </summary>
    /// <remarks>服务端需要创建合适的数据通过该DTO回传</remarks>
    public class MonitorInitDto
    {
        /// <summary>
        /// Monitor及Console的配置信息集合
        /// </summary>
        public RobotConfigurationDto Config { get; set; }

        /// <summary>
        /// 设备码（对应指定登录标识）
        /// </summary>
        public String MachineCode { get; set; }

        /// <summary>
        /// 机器人版本号
        /// </summary>
        public String RobotVersion { get; set; }

        /// <summary>
        /// 语言环境
        /// </summary>
        public String Culture { get; set; }
    }
}
