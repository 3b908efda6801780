/*
 * Request body that patches a run instance with a message, an event code and a result status; both
 * enums default to their zero members, Completed and Success.
 */
using System;
using Velrirex.Console.ClusterServices.ExecutionService.Entity;

namespace Velrirex.Console.ClusterServices.ExecutionService.Abstractions.DTO
{
    public class PatchRunInstanceRequestDTO
    {
        public string Message { get; set; }
        public RunInstanceEventCode RunInstanceEventCode { get; set; }
        public RunInstanceResultStatus RunInstanceResultStatus { get; set; }
    }
}
