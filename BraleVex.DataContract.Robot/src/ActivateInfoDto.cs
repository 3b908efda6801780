/*
 * Carries the robot's activation and console binding state as one object: whether it is bound or
 * reconnecting to the console, whether it is activated locally, how it was activated, its license,
 * bind configuration and an optional SKU. The properties hold no logic and can be set in any
 * order.
 */
using BraleVex.DataContract.Robot.Enums;
using Velrirex.Robot.Common;

namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// 激活及绑定Console的状态
    /// </summary>
    public class ActivateInfoDto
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

        public ActivateTypes ActivateType { get; set; }

        public LicenseInfoDto License { get; set; }

        /// <summary>
        /// 绑定Console的配置
        /// </summary>
        public RobotBindConfigDto BindConsoleConfig { get; set; }

        /// <summary>
        /// Nullable, so a missing SKU stays distinct from a default value.
        /// </summary>
        public Sku? Sku { get; set; }
    }
}
