/*
 * V1 counterpart of the bulk log batch, holding RunInstanceLogEntry items; Logs starts as an empty
 * list.
 */
using System.Collections.Generic;
using Velrirex.Console.ClusterServices.ExecutionService.Abstractions.V1.Entity;

namespace Velrirex.Console.ClusterServices.ExecutionService.Abstractions.V1.DTO
{
    public class BulkInsertRunInstanceLogEntry
    {
        public IList<RunInstanceLogEntry> Logs { get; set; } =
            new List<RunInstanceLogEntry>();
    }
}
