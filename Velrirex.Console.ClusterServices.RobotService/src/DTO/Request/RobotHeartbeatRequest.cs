/*
 * Defines the heartbeat a robot sends: the run instance it is on, its SKU, the configuration it
 * holds, its management and session state, an upgrade flag and a hardware usage sample.
 * HardwareResourceHeartbeat holds the usage figures as whole numbers, with units given in its
 * comments, plus optional memory and disk detail text. HeartbeatConfigModel names the global
 * configuration the robot last applied, by id and last update time.
 */
using Velrirex.Console.ClusterServices.RobotService.Entity;
using Velrirex.Console.ClusterServices.RobotService.Enums;

namespace Velrirex.Console.ClusterServices.RobotService.DTO.Request
{
    public class RobotHeartbeatRequest
    {
        public Guid? RunInstanceId { get; set; }

        public bool IsJustStarted { get; set; }

        /// <summary>
        /// 2024-02-06 not used
        /// </summary>
        [Obsolete("not used")]
        public string RobotVersion { get; set; }

        public string Sku { get; set; }

        public HeartbeatConfigModel ConfigInfo { get; set; }

        public bool IsInteractiveRunInstance { get; set; }

        /// <summary>
        /// Managed is also this enum's zero value, so omitting the field and sending 0 give the
        /// same result.
        /// </summary>
        public RobotManagedStatus ManagedStatus { get; set; } = RobotManagedStatus.Managed;

        public HardwareResourceHeartbeat HardwareStatusPoint { get; set; }

        public bool IsUpgrading { get; set; }

        /// <summary>
        /// Null when the robot reports no session state; otherwise it holds one of the six
        /// RobotClientSessionState values.
        /// </summary>
        public RobotClientSessionState? ClientSessionState { get; set; }
    }

    public class HardwareResourceHeartbeat
    {
        /// <summary>
        /// 上报时间，会员本地时间
        /// </summary>
        public DateTimeOffset ReportTime { get; set; }

        /// <summary>
        /// CPU使用率
        /// </summary>
        public int CPU { get; set; }

        /// <summary>
        /// 内存使用率
        /// </summary>
        public int Memory { get; set; }

        /// <summary>
        /// 磁盘写速率（KB/s）
        /// </summary>
        public int IO_Write { get; set; }

        /// <summary>
        /// 磁盘读速率（KB/s）
        /// </summary>
        public int IO_Read { get; set; }

        /// <summary>
        /// 下载速度（Kb/s）
        /// </summary>
        public int Network_Down { get; set; }

        /// <summary>
        /// 上传速度（Kb/s）
        /// </summary>
        public int Network_Up { get; set; }

        /// <summary>
        /// 内存使用详情
        /// </summary>
        public string? MemoryUsageDetails { get; set; }

        /// <summary>
        /// 所有磁盘的总使用率
        /// </summary>
        public List<string>? HardwareDiskTotalUsageDetails { get; set; }
    }

    /// <summary>
    /// Identifies the configuration snapshot a robot holds, by its id and its last update time in
    /// UTC.
    /// </summary>
    public class HeartbeatConfigModel
    {
        public string ConfigId { get; set; }
        public DateTimeOffset LastUpdatedTimeUTC { get; set; }
    }
}
