using Velrirex.Console.ClusterServices.RobotService.Enums;
using System;

namespace Velrirex.Console.ClusterServices.RobotService.DTO
{
    /// <summary>
    /// One notification event about a robot. Id gets a new Guid on construction. Robot is a nested
    /// copy that is filled only when asked for, so it may be null.
    /// </summary>
    public class RobotNotificationRecordDTO
    {
        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        public RobotNotificationType Type { get; set; }

        /// <summary>
        /// Gets or sets the robot identifier.
        /// </summary>
        public Guid RobotId { get; set; }

        /// <summary>
        /// Gets or sets the create at.
        /// </summary>
        public DateTimeOffset CreateAt { get; set; }

        /// <summary>
        /// Gets or sets the company identifier.
        /// </summary>
        public Guid CompanyId { get; set; }

        /// <summary>
        /// Gets or sets the department identifier.
        /// </summary>
        public Guid DepartmentId { get; set; }

        /// <summary>
        /// Gets or sets the robot.
        /// </summary>
        public RobotDTO Robot { get; set; }

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        public Guid Id { get; set; } = Guid.NewGuid();
    }
}
