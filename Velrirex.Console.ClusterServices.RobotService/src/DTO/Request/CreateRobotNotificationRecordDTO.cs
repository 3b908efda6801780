using Velrirex.Console.ClusterServices.RobotService.Enums;
using System;

namespace Velrirex.Console.ClusterServices.RobotService.DTO.Request
{
    /// <summary>
    /// Input for creating a notification record. CompanyId and DepartmentId are nullable, and the
    /// caller's scope fills them in when they are absent.
    /// </summary>
    public class CreateRobotNotificationRecordDTO 
    {
        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        public RobotNotificationType Type { get; set; }

        /// <summary>
        /// Gets or sets the create at.
        /// </summary>
        public DateTimeOffset CreateAt { get; set; }

        /// <summary>
        /// Gets or sets the company identifier.
        /// </summary>
        public Guid? CompanyId { get; set; }

        /// <summary>
        /// Gets or sets the department identifier.
        /// </summary>
        public Guid? DepartmentId { get; set; }
    }
}
