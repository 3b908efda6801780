/*
 * Proxy configuration holding an executor path and a privilege level.
 */
using Privilege = Velrirex.Robot.Common.Enums.Privilege;

namespace BraleVex.DataContract.Robot
{
    public class RobotProxyConfig
    {
        /// <summary>
        /// Readonly, so it is set only by a constructor.
        /// </summary>
        public readonly Privilege Privilege;
        /// <summary>
        /// 执行器路径
        /// </summary>
        public string ExecutorPath { get; set; }

        public RobotProxyConfig()
        {
            // With no argument given, the level defaults to System.
            this.Privilege = Privilege.System;
        }

        public RobotProxyConfig(Privilege privilege)
        {
            this.Privilege = privilege;
        }
    }
}
