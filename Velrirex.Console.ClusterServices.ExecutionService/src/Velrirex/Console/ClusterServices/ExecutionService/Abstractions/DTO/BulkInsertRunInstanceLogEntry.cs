/*
 * Wraps a batch of RunInstanceLogEntryV2 records to insert together; Logs starts as an empty list,
 * so an untouched batch is empty rather than null.
 */
using System.Collections.Generic;
using Velrirex.Console.ClusterServices.ExecutionService.Abstractions.V1.Entity;

namespace Velrirex.Console.ClusterServices.ExecutionService.Abstractions.DTO
{
    public class BulkInsertRunInstanceLogEntry
    {
        public IList<RunInstanceLogEntryV2> Logs { get; set; } =new List<RunInstanceLogEntryV2>();
    }
}
