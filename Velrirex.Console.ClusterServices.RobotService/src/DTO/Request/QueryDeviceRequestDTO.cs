using System;

namespace Velrirex.Console.ClusterServices.RobotService.DTO.Request
{
    /// <summary>
    /// Scopes a single device lookup by company or department. Null means no scope filter.
    /// </summary>
    public class QueryDeviceRequestDTO
    {
        /// <summary>
        /// Gets or sets the company id.
        /// </summary>
        public Guid? CompanyId { get; set; }

        /// <summary>
        /// Gets or sets the department id.
        /// </summary>
        public Guid? DepartmentId { get; set; }
    }
}
