using Velrirex.Console.ClusterServices.RobotService.Enums;
using System;

namespace Velrirex.Console.ClusterServices.RobotService.DTO.Response
{
    /// <summary>
    /// The heartbeat reply
    /// </summary>
    public class RobotHeartbeatReply
    {
        /// <summary>
        /// Gets or sets the name of the robot.
        /// </summary>
        /// <value>The name of the robot.</value>
        public string RobotName { get; set; }

        /// <summary>
        /// Gets or sets the department id.
        /// </summary>
        public Guid DepartmentId { get; set; }

        /// <summary>
        /// Gets or sets the company id.
        /// </summary>
        public Guid CompanyId { get; set; }

        /// <summary>
        /// Gets or sets the report interval seconds.
        /// </summary>
        /// <value>The report interval seconds.</value>
        public int ReportIntervalSeconds { get; set; }

        /// <summary>
        /// Gets or sets the robot server Sku.
        /// </summary>
        /// <value>The robot server Sku.</value>
        public string ServerSku { get; set; }

        /// <summary>
        /// Gets or sets the robot center A/B/Null.
        /// </summary>
        /// <value>The robot center A/B/Null.</value>
        public RobotManagedStatus ConsoleManagement { get; set; }

        /// <summary>
        /// Gets or sets the robot protocol version
        /// </summary>
        public string ApiVersion { get; set; }

        /// <summary>
        /// Gets or sets the console packages refresh key.
        /// </summary>
        public string ConsolePackagesRefreshKey { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [need resync config].
        /// </summary>
        public bool NeedResyncConfig { get; set; } = false;
    }
}
