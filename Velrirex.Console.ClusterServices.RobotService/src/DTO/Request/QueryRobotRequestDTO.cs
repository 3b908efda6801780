using System;
using System.Collections.Generic;
using Velrirex.Console.ClusterServices.RobotService.Enums;
using Velrirex.Console.Framework.DTO;

namespace Velrirex.Console.ClusterServices.RobotService.DTO.Request
{
    /// <summary>
    /// The query robot request dto.
    /// </summary>
    public class QueryRobotRequestDTO : PagedListRequestDTO
    {
        /// <summary>
        /// Sort keys for robot queries. CreatedAt is the only one, and IsDesc sets the direction.
        /// Unlike the internal query, PageSize keeps the base default.
        /// </summary>
        public enum EnumOrderBy
        {
            /// <summary>
            /// OrderBy is nullable, so a query may give no sort key.
            /// </summary>
            CreatedAt,
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the tags.
        /// </summary>
        /// <value>The tags.</value>
        public virtual List<string> Tags { get; set; }

        /// <summary>
        /// Gets or sets the search string.
        /// </summary>
        public string SearchString { get; set; }

        /// <summary>
        /// Gets or sets the Ordery by.
        /// </summary>
        public EnumOrderBy? OrderBy { get; set; }

        /// <summary>
        /// Gets or sets the is desc.
        /// </summary>
        public bool IsDesc { get; set; }

        /// <summary>
        /// Gets or sets the managed statuses. A/B/Unmanaged
        /// </summary>
        /// <value>The managed statuses.</value>
        public virtual List<RobotManagedStatus> ManagedStatuses { get; set; }

        /// <summary>
        /// Gets or sets the statuses.
        /// </summary>
        /// <value>The statuses.</value>
        public virtual List<RobotStatus> Statuses { get; set; }

        /// <summary>
        /// Gets or sets the company id.
        /// </summary>
        public Guid? CompanyId { get; set; }

        /// <summary>
        /// Gets or sets the department id.
        /// </summary>
        public Guid? DepartmentId { get; set; }

        /// <summary>
        /// Gets or sets the department ids.
        /// </summary>
        /// <value>The department ids.</value>
        public virtual List<Guid> DepartmentIds { get; set; }

        /// <summary>
        /// Gets or sets the ids.
        /// </summary>
        /// <value>The ids.</value>
        public virtual List<Guid> Ids { get; set; }

        /// <summary>
        /// Gets or sets the server Sku.
        /// </summary>
        public virtual List<string> ServerSku { get; set; }
    }
}
