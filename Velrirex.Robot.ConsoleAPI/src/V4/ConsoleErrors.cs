using Velrirex.Console.ClusterServices.RobotService.Enums;

namespace Velrirex.Robot.ConsoleAPI.V4
{
    /// <summary>
    /// v4 错误码
    /// </summary>
    class ConsoleErrors
    {
        /// <summary>
        /// Compared against error strings returned by the console, so the values must match the
        /// wire text exactly.
        /// </summary>
        public const string InvalidGrant = "invalid_grant";
        /// <summary>
        /// 机器人名称已存在
        /// </summary>
        public const string RobotNameAlreadyExists = "RobotNameAlreadyExists";
        /// <summary>
        /// 机器人不存在
        /// </summary>
        public const string RobotNotExists = "NotFound";

    }
}
