using Velrirex.Console.Framework.DTO;
using System;
using System.Collections.Generic;
using Velrirex.Console.ClusterServices.RobotService.Enums;

namespace Velrirex.Console.ClusterServices.RobotService.DTO.Request
{
    /// <summary>
    /// The query robot request dto.
    /// </summary>
    public class InternalQueryRobotRequestDTO : PagedListRequestDTO
    {
        /// <summary>
        /// Sort keys for internal queries. CreatedAt is the only one, and IsDesc sets the
        /// direction.
        /// </summary>
        public enum EnumOrderBy
        {
            /// <summary>
            /// Adding a member widens the sort options that callers can send.
            /// </summary>
            CreatedAt,
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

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
        /// Gets or sets the Ordery by.
        /// </summary>
        public EnumOrderBy? OrderBy { get; set; }

        /// <summary>
        /// Gets or sets the is desc.
        /// </summary>
        public bool IsDesc { get; set; }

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

        /// <summary>
        /// Internal queries return everything by default. This overrides the base page size with
        /// int.MaxValue, so one page holds all matches unless a caller sets a size.
        /// </summary>
        public override int PageSize { get; set; } = int.MaxValue;
    }
}
