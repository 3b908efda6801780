using System.Collections.Generic;

namespace Velrirex.Console.ClusterServices.RobotClient.Model
{
    /// <summary>
    /// Hardware usage reported with a heartbeat. The percentages are whole ints, and nothing here
    /// limits their range. The two detail members are display strings and stay null unless
    /// assigned.
    /// </summary>
    public class HeartbeatHardwareResource
    {
        /// <summary>
        /// CPU 占比
        /// </summary>
        public int CpuPercent { get; set; }

        /// <summary>
        /// 内存占比
        /// </summary>
        public int MemoryPercent { get; set; }

        /// <summary>
        /// IO 读
        /// </summary>
        public int Io_read { get; set; }

        /// <summary>
        /// IO 写
        /// </summary>
        public int Io_write { get; set; }

        /// <summary>
        /// 网速 包括 upload
        /// </summary>
        public int Network_up { get; set; }

        /// <summary>
        /// 网速 包括 download
        /// </summary>
        public int Network_down { get; set; }

        /// <summary>
        /// 内存占比详情 用于显示 单个显示 （总数目）
        /// </summary>
        public string MemoryUsageDetail { get; set; }

        /// <summary>
        /// 磁盘占比详情 用于显示 单个显示 （总数目）
        /// </summary>
        public List<string> HardwareDiskTotalUsageDetails { get; set; }
    }
}
