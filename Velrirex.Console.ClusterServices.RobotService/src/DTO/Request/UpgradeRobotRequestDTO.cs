using Velrirex.Console.ClusterServices.RobotService.Enums;

namespace Velrirex.Console.ClusterServices.RobotService.DTO.Request
{
    /// <summary>
    /// 控制台给机器人下发的升级指令
    /// </summary>
    public class UpgradeRobotRequestDTO
    {
        /// <summary>
        /// 升级时机：立即，指定时间或随后闲置
        /// </summary>
        public UpgradeMode Mode { get; set; }

        /// <summary>
        /// 指定升级时间时必填
        /// </summary>
        public DateTimeOffset? UpgradeTime { get; set; }

        /// <summary>
        /// Values are exchanged as numbers, so existing ones must not be renumbered.
        /// </summary>
        public enum UpgradeMode
        {
            /// <summary>
            /// 机器人立即升级
            /// </summary>
            RightNow = 0,
            /// <summary>
            /// 机器人当前任务执行完成后进行升级
            /// </summary>
            WhenIdle = 1,
            /// <summary>
            /// 机器人闲置后到达指定时间再升级
            /// </summary>
            SpecificTime = 2
        }
    }
}
