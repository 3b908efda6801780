/*
 * Identifies a run instance with its robot and job and carries one RunInstanceEventCode; an unset
 * EventCode defaults to Completed (0).
 */
using System;
using Velrirex.Console.ClusterServices.ExecutionService.Entity;

namespace Velrirex.Console.ClusterServices.ExecutionService.Abstractions.DTO
{
    public class UpdateRunInstanceStateDTO
    {
        public Guid RunInstanceId { get; set; }
        public Guid RobotId { get; set; }
        public Guid JobId { get; set; }
        public RunInstanceEventCode EventCode { get; set; }
    }
}
