/*
 * Run instance entity with auditing, ownership, robot, package, timeout and log-storage settings.
 * Each instance gets a fresh Guid at construction, and DisplayState folds the stored State into
 * the smaller set shown to users. SetLogUploadingDestination fills in the log catalog and enables
 * file upload for newer robot SDKs; FilterVisibleStatesExpression hides Created rows from lists.
 */
using Velrirex.Console.ClusterServices.ExecutionService.Abstractions.Entity;
using Velrirex.Console.ClusterServices.PackageService;
using Velrirex.Console.DataAbstractions;
using Velrirex.Console.Framework.Entities;
using ExecutionService.Abstractions.Enum;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velrirex.Console.ClusterServices.ExecutionService.Entity
{

    public class RunInstance : AuditingEntity<Guid>
    {
        public RunInstance() => Id = Guid.NewGuid();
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
        public Guid RobotId { get; set; }
        public string RobotName { get; set; }
        public DateTimeOffset RobotCreatedAt { get; set; }
        public VideoRecordMode VideoRecordMode { get; set; }
        /// <summary>
        /// Computed from State on every read, e.g. Cancelling reads as Running and Aborted as
        /// Cancelled.
        /// </summary>
        public RunInstanceState DisplayState => this.GetDisplayState();
        public RunInstanceState State { get; set; }
        public RunInstanceSource Source { get; set; }
        public DateTimeOffset? StateChangeTime { get; set; }


        public string Message { get; set; }
        public int Progress { get; set; }
        public Guid PackageId { get; set; }
        public string PackageName { get; set; }

        public IList<PackageVersionArgument> Arguments { get; set; }
        public Guid PackageVersionId { get; set; }
        public string PackageVersion { get; set; }
        [NotMapped]
        public string PackageHashValue { get; set; }
        public int? MaxRunSeconds { get; set; }
        [NotMapped]
        public UserInfo TriggeredBy { get; set; }
        /// <summary>
        /// 控制台开始记录文本日志时间
        /// 如果为空，则说明该执行实例来自不支持文本日志的机器人
        /// </summary>
        public DateTimeOffset? FileLogStartAt { get; set; }

        public Guid ParentId => DepartmentId;
        public string ParentResourceType => "Department";
        public string ResourceType => "Runinstance";
        public uint? ExecutionTimeout {get;set;}
        public WorkflowExecutionTimeout ExecutionTimeoutUnit {get;set;}
        public bool RunAsAdministrator {get;set;}

        public string RobotSdkVersion {get;set;}

        public bool LogFiled {get;set;}
        public bool DbLogDropped { get; set; }
        public bool EnableLogFileUpload { get; set; }
        public IList<string> LogCategories { get; set; }
        public string LogCatelog { get; set; }
    }

    public static class RunInstanceExtension
    {
        /// <summary>
        /// Only fills gaps: an existing LogCatelog is kept, and EnableLogFileUpload is set to true
        /// here but never cleared. A blank catalog becomes the current UTC date as eight digits,
        /// year then month then day.
        /// </summary>
        public static void SetLogUploadingDestination(this RunInstance runInstance) {
            if (string.IsNullOrWhiteSpace(runInstance.LogCatelog))
            {
                runInstance.LogCatelog = DateTime.UtcNow.ToString("yyyyMMdd");
            }

            // RobotSdkVersion must be blank or a version of two to four numeric parts, since new
            // Version throws otherwise; "1.5" and "2.0.1" pass, "1.4.9" does not.
            if (!string.IsNullOrWhiteSpace(runInstance.RobotSdkVersion) && new Version(runInstance.RobotSdkVersion) >= new Version("1.5"))
            {
                runInstance.EnableLogFileUpload = true;
            }
        } 

        internal static RunInstanceState GetDisplayState(this RunInstance runInstance)
        {
            return runInstance.State.ToDisplayState();
        }
        /// <summary>
        /// Created and Cancelling show as Running, Aborted as Cancelled; every other state passes
        /// through unchanged.
        /// </summary>
        public static RunInstanceState ToDisplayState(this RunInstanceState state)
        {
            switch (state)
            {
                case RunInstanceState.Created:
                case RunInstanceState.Cancelling:
                    return RunInstanceState.Running;
            }
            if (state == RunInstanceState.Aborted)
            {
                return RunInstanceState.Cancelled;
            }
            return state;
        }

        /// <summary>
        /// 列表中需要展示的过滤条件集合
        /// </summary>
        public static System.Linq.Expressions.Expression<Func<RunInstance, bool>> FilterVisibleStatesExpression
        {
            get
            {
                // Only Created instances are hidden; as an expression tree it can be translated
                // into a query instead of filtering in memory.
                return x => x.State != RunInstanceState.Created;
            }
        }
    }
}
