using System;
using Velrirex.Console.Framework.DTO;

namespace Velrirex.Console.ClusterServices.RobotService.DTO.Request
{
    /// <summary>
    /// Paged device search. SearchString narrows the results, and the two ids limit them to a
    /// company or department when they are set.
    /// </summary>
    public class QueryDevicesRequestDTO : PagedListRequestDTO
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
