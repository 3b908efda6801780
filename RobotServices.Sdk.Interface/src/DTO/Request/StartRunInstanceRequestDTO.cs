/*
 * Payload for IRobot.StartRunInstanceAsync holding what a robot receives to start a run instance:
 * ownership, queue and retry count, robot, state, package and arguments, audit fields, timeout and
 * run options. Two timeout forms coexist: the obsolete TimeoutSeconds and the newer
 * ExecutionTimeout paired with ExecutionTimeoutUnit.
 */
using Velrirex.Console.ClusterServices.ExecutionService;
using Velrirex.Console.ClusterServices.ExecutionService.Abstractions.Entity;
using Velrirex.Console.ClusterServices.PackageService;
using System;
using System.Collections.Generic;
using Velrirex.Console.DataAbstractions;

namespace RobotServices.Sdk.Interface.DTO.Request
{
    public class StartRunInstanceRequestDTO
    {
        public Guid Id { get; set; }
        public Guid DepartmentId { get; set; }
        public Guid CompanyId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTimeOffset? StartedAt { get; set; }
        public DateTimeOffset? FinishedAt { get; set; }
        public Guid? WorkflowId { get; set; }
        public Guid QueueId { get; set; }
        public Guid JobId { get; set; }
        public int RetryCount { get; set; }

        public VideoRecordMode VideoRecordMode { get; set; }
        public Guid RobotId { get; set; }
        public string RobotName { get; set; }
        public DateTimeOffset RobotCreatedAt { get; set; }

        /// <summary>
        /// Uses the same RunInstanceState enum as RunInstanceStateDTO.
        /// </summary>
        public RunInstanceState State { get; set; }
        public DateTimeOffset? StateChangeTime { get; set; }
        public string Message { get; set; }
        public int Progress { get; set; }
        public Guid PackageId { get; set; }
        public string PackageName { get; set; }
        /// <summary>
        /// A list of PackageVersionArgument, the same element type ReportStartRequestDTO uses.
        /// </summary>
        public IList<PackageVersionArgument> Arguments { get; set; }
        public Guid PackageVersionId { get; set; }
        public string PackageVersion { get; set; }

        /// <summary>
        /// The triggering user travels as a UserInfo object, whereas the creator and modifier are
        /// each split into an ID and a name.
        /// </summary>
        public UserInfo TriggeredBy { get; set; }

        public DateTimeOffset CreatedAt { get; set; }
        public Guid CreatedBy { get; set; }
        public string CreatedByName { get; set; }
        public DateTimeOffset? ModifiedAt { get; set; }

        /// <summary>
        /// ModifiedBy is nullable while CreatedBy is not, so a never-modified instance can leave
        /// all three Modified fields empty.
        /// </summary>
        public Guid? ModifiedBy { get; set; }
        public string ModifiedByName { get; set; }
        /// <summary>
        /// 流程/作业实例运行超时时间，单位秒（不再推荐使用）
        /// </summary>
        [Obsolete]
        public int? TimeoutSeconds { get; set; }
        /// <summary>
        /// 流程/作业实例运行超时时间
        /// </summary>
        public uint? ExecutionTimeout { get; set; }
        /// <summary>
        /// 作业运行超时单位
        /// </summary>
        public WorkflowExecutionTimeout ExecutionTimeoutUnit { get; set; }

        /// <summary>
        /// Nullable, like the matching flag in ReportStartRequestDTO: true, false or unset.
        /// </summary>
        public bool? RunAsAdministrator { get; set; }

        public string PackageHashValue { get; set; }

        /// <summary>
        /// 是否在机器人子进程结束后上传日志
        /// </summary>
        public bool? UploadFileLogWhenFinish { get; set; }
    }
}
