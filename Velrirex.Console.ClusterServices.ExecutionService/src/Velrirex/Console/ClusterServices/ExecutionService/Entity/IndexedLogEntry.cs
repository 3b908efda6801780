/*
 * A LogEntryIndex position together with the log text it points to.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Velrirex.Console.ClusterServices.ExecutionService.Entity
{
    public class IndexedLogEntry: LogEntryIndex
    {
        public string Content { get; set; }
    }
}
