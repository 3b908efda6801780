/*
 * Describes a run instance as it starts: owner, robot, queue, job and package version with
 * arguments, video and timeout settings, the last modifier, and how the job was launched. Unlike
 * CreateRunInstanceDTO it has no Id, FinishedAt, RetryCount, StateChangeTime or Progress, makes
 * RobotCreatedAt nullable, and adds JobStartupType with JobStartupId and JobStartupName.
 */
using Velrirex.Console.ClusterServices.PackageService;
using Velrirex.Console.DataAbstractions;
using ExecutionService.Abstractions.Enum;
using System;
using System.Collections.Generic;

namespace Velrirex.Console.ClusterServices.ExecutionService.Abstractions.DTO
{
    public class RunInstanceStartDTO
    {
        public Guid DepartmentId { get; set; }

        public Guid CompanyId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public DateTimeOffset? StartedAt { get; set; }


        public Guid? WorkflowId { get; set; }

        public Guid QueueId { get; set; }

        public Guid JobId { get; set; }

        public Guid RobotId { get; set; }

        public string RobotName { get; set; }

        public VideoRecordMode VideoRecordMode { get; set; }

        public RunInstanceState State { get; set; }

        public string Message { get; set; }

        public Guid PackageId { get; set; }

        public string PackageName { get; set; }

        public IList<PackageVersionArgument> Arguments { get; set; }
        public Guid PackageVersionId { get; set; }
        public string PackageVersion { get; set; }
        public int? MaxRunSeconds { get; set; }
        public Guid? ModifiedBy { get; set; }
        public string ModifiedByName { get; set; }
        public uint? ExecutionTimeout {get;set;}
        public WorkflowExecutionTimeout ExecutionTimeoutUnit {get;set;}
        public bool RunAsAdministrator {get;set;}
        public string RobotSdkVersion {get;set;}
        //for robot
        public DateTimeOffset? RobotCreatedAt { get; set; }
        /// <summary>
        /// Defaults to Manually (0), so a trigger launch must set Trigger explicitly.
        /// </summary>
        public JobStartupType JobStartupType { get; set; }
        public Guid? JobStartupId { get; set; }
        public string JobStartupName { get; set; }
    }
}
