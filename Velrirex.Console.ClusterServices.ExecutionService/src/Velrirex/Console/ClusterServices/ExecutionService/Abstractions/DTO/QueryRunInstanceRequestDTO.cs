/*
 * Adds optional company, department and time-range filters to the paging fields inherited from
 * PagedListRequestDTO; each filter is nullable so it can be left unset.
 */
using Velrirex.Console.Framework.DTO;
using System;

namespace Velrirex.Console.ClusterServices.ExecutionService.Abstractions.DTO
{
    public class QueryRunInstanceRequestDTO : PagedListRequestDTO
    {
        public Guid? CompanyId { get; set; }

        public Guid? DepartmentId { get; set; }
        public DateTimeOffset? StartTime { get; set; }

        public DateTimeOffset? EndTime { get; set; }

    }
}
