/*
 * Bit-flag actions taken when hardware usage passes a threshold.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Velrirex.Console.ClusterServices.RobotService.Enums;

namespace Velrirex.Console.ClusterServices.RobotService.Entity
{
    /// <summary>
    /// Each member is its own bit, so actions combine: AutoSendEmail | ShutdownSelf is 5, and Empty
    /// means no action.
    /// </summary>
    [Flags]
    public enum ExceededAction
    {
        Empty = 0,
        /// <summary>
        /// 发送邮件告知资源硬件使用率超过阈值
        /// </summary>
        AutoSendEmail = 1 << 0,
        /// <summary>
        /// 终止自身正在运行的任务
        /// </summary>
        AbortCurrentJob = 1 << 1,
        /// <summary>
        /// 关机自身
        /// </summary>
        ShutdownSelf = 1 << 2,
    }
}
