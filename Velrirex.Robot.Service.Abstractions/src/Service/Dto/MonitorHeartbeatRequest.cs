/*
 * Holds a monitor heartbeat request, which carries only the caller's name and sid. It also holds
 * ActivateInfo, a plain holder for console binding, local activation and license state.
 */
namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class MonitorHeartbeatRequest: UserRequestBase
    {
        public MonitorHeartbeatRequest(string windowsUserName, string sid): base(windowsUserName,sid)
        {
        }
    }

    /// <summary>
    /// Every member starts unset: the flags are false, and the strings, License and
    /// BindConsoleConfig are null.
    /// </summary>
    public class ActivateInfo
    {

        /// <summary>
        /// 是否绑定Console
        /// </summary>
        public bool IsBoundToConsole { get; set; }

        /// <summary>
        /// Console机器人名称
        /// </summary>
        public string ConsoleRobotName { get; set; }

        /// <summary>
        /// 第一次绑定Console还是重连到Console
        /// </summary>
        public bool IsConnectingToConsole { get; set; }

        /// <summary>
        /// 是否已经激活
        /// </summary>
        public bool IsLocalActivated { get; set; }
        /// <summary>
        /// 已激活的许可信息
        /// </summary>
        public Common.Enums.ActivateType ActivateType { get; set; }
        public Controller.Client.Dto.LicenseInfoDto License { get; set; }

        /// <summary>
        /// 绑定Console的配置
        /// </summary>
        public BindConfigDto BindConsoleConfig { get; set; }
        /// <summary>
        /// Nullable, so null means no Sku is set, unlike ActivateType, which always holds a value.
        /// </summary>
        public Common.Sku? Sku { get; set; }
    }
}
