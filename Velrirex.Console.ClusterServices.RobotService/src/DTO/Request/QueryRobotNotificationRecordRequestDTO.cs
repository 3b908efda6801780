using Velrirex.Console.ClusterServices.RobotService.Enums;
using Velrirex.Console.Framework.DTO;
using System;
using System.Collections.Generic;

namespace Velrirex.Console.ClusterServices.RobotService.DTO.Request
{
    /// <summary>
    /// Paged notification query. Null lists and null times do not filter. IncludeRobot fills each
    /// record's nested Robot.
    /// </summary>
    public class QueryRobotNotificationRecordRequestDTO : PagedListRequestDTO
    {
        /// <summary>
        /// Gets or sets the tags.
        /// </summary>
        public List<string> Tags { get; set; }

        /// <summary>
        /// Gets or sets the company identifier.
        /// </summary>
        public Guid? CompanyId { get; set; }

        /// <summary>
        /// Gets or sets the department identifier.
        /// </summary>
        public Guid? DepartmentId { get; set; }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        public List<RobotNotificationType> Types { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [include robot].
        /// </summary>
        public bool IncludeRobot { get; set; }

        /// <summary>
        /// Gets or sets the start time.
        /// </summary>
        public DateTimeOffset? StartTime { get; set; }

        /// <summary>
        /// Gets or sets the end time.
        /// </summary>
        public DateTimeOffset? EndTime { get; set; }
    }
}
