/*
 * V1 run instance record on CoreEntity<Guid>, holding timing, queue, job, robot, video mode,
 * state, progress and package version data. Compared with the Entity RunInstance it has no
 * company, department, name or source fields, and WorkflowId and MaxRunSeconds are not nullable,
 * so unset values read as Guid.Empty and 0.
 */
using System;
using System.Collections.Generic;
using Velrirex.Console.ClusterServices.ExecutionService;
using Velrirex.Console.ClusterServices.PackageService;
using Velrirex.Console.DataAbstractions;

namespace Velrirex.Console.ClusterServices.ExecutionService.Abstractions.V1.Entity
{
    public class RunInstance : CoreEntity<Guid>
    {
        public DateTimeOffset? StartedAt { get; set; }
        public DateTimeOffset? FinishedAt { get; set; }
        public Guid WorkflowId { get; set; }
        public Guid QueueId { get; set; }
        public Guid JobId { get; set; }
        public int RetryCount { get; set; }
        public Guid RobotId { get; set; }
        public string RobotName { get; set; }
        public DateTimeOffset RobotCreatedAt { get; set; }
        public VideoRecordMode VideoRecordMode { get; set; }
        public RunInstanceState State { get; set; }
        public DateTimeOffset? StateChangeTime { get; set; }


        public string Message { get; set; }
        public int Progress { get; set; }
        public Guid PackageId { get; set; }
        public string PackageName { get; set; }

        public IList<PackageVersionArgument> Arguments { get; set; }
        public Guid PackageVersionId { get; set; }
        public string PackageVersion { get; set; }
        public int MaxRunSeconds { get; set; }
    }
}
