using System;
using Velrirex.Console.Framework.DTO;

namespace Velrirex.Console.ClusterServices.RobotService.DTO.Request
{
    /// <summary>
    /// Paged search over devices together with their robots. Null filters are not applied.
    /// </summary>
    public class QueryDeviceRobotsRequestDTO : PagedListRequestDTO
    {
        /// <summary>
        /// Gets or sets the search string.
        /// </summary>
        public string SearchString { get; set; }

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
