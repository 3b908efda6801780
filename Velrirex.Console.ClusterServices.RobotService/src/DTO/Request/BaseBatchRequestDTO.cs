namespace Velrirex.Console.ClusterServices.RobotService.DTO.Request
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The base request dto.
    /// </summary>
    public class BaseBatchRequestDTO
    {
        /// <summary>
        /// Gets or sets the ids.
        /// </summary>
        /// <value>The ids.</value>
        public List<Guid> Ids { get; set; }

        /// <summary>
        /// Gets or sets the company identifier.
        /// </summary>
        /// <value>The company identifier.</value>
        public Guid? CompanyId { get; set; }

        /// <summary>
        /// Gets or sets the department identifier.
        /// </summary>
        /// <value>The department identifier.</value>
        public Guid? DepartmentId { get; set; }
    }
}
