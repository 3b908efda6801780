using System;

namespace Velrirex.Console.ClusterServices.RobotService.DTO.Request
{
    /// <summary>
    /// The check robot exists request dto.
    /// </summary>
    public class CheckRobotExistsRequestDTO
    {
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
