/*
 * Carries the values needed to create a run instance: owning company and department, the robot,
 * queue, job and package version to run, their arguments, video and timeout settings, initial
 * state and progress, and the creator. Most fields have a property of the same name and type on
 * the Entity RunInstance, including the nullable WorkflowId and MaxRunSeconds. That entity's
 * constructor always assigns a new Guid, while Id here is nullable and may be left unset.
 */
using System;
using Velrirex.Console.ClusterServices.ExecutionService.Entity;
using Velrirex.Console.ClusterServices.PackageService;
using Velrirex.Console.DataAbstractions;

namespace Velrirex.Console.ClusterServices.ExecutionService.Abstractions.DTO
{
    /// <summary>
    /// 创建一个执行实例的参数 
    /// </summary>
    public class CreateRunInstanceDTO
    {
        public Guid? Id { get; set; }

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

        public RunInstanceState State { get; set; }

        public DateTimeOffset? StateChangeTime { get; set; }

        public string Message { get; set; }

        public int Progress { get; set; }

        public Guid PackageId { get; set; }

        public string PackageName { get; set; }

        public System.Collections.Generic.IList<PackageVersionArgument> Arguments { get; set; }

        public Guid PackageVersionId { get; set; }
        public string PackageVersion { get; set; }
        public int? MaxRunSeconds { get; set; }
        public Guid CreatedBy { get; set; }
        public string CreatedByName { get; set; }
        /// <summary>
        /// Paired with ExecutionTimeoutUnit; null leaves the timeout amount unset.
        /// </summary>
        public uint? ExecutionTimeout {get;set;}
        public WorkflowExecutionTimeout ExecutionTimeoutUnit {get;set;}
        public bool RunAsAdministrator {get;set;}
        /// <summary>
        /// On the Entity RunInstance, SetLogUploadingDestination parses this string with
        /// System.Version, and 1.5 or later enables log file upload.
        /// </summary>
        public string RobotSdkVersion {get;set;}
    }
}
