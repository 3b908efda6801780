/*
 * Carries a remote-desktop security key and, when SpecifyRobot is true, the target robot. RobotId
 * is a non-nullable Guid, so an unsent value arrives as Guid.Empty.
 */
using System.ComponentModel.DataAnnotations;
using Velrirex.Console.Localization;

namespace Velrirex.Console.ClusterServices.RobotService.DTO.Request
{
    /// <summary>
    /// 验证远程桌面身份
    /// </summary>
    public class VerifyRemoteDesktopRequestDTO
    {
        /// <summary>
        /// 此字段为指定机器人时提供的参数
        /// </summary>
        public Guid RobotId { get; set; }

        public string SecurityKey { get; set; }

        /// <summary>
        /// 是否需要指定机器人
        /// </summary>
        public bool SpecifyRobot { get; set; }
    }
}
