/*
 * Payload for IRobotCallback.ReportStartAsync describing a started job. It carries the job's IDs,
 * package and arguments, the last modifier, the robot SDK version, how the job was started and its
 * timeout settings. RobotJobStartType, the enum for the start origin, is declared alongside it.
 */
using Velrirex.Console.ClusterServices.PackageService;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RobotServices.Sdk.Interface.DTO.Request
{
    public class ReportStartRequestDTO
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTimeOffset? StartedAtUTC { get; set; }
        public Guid? WorkflowId { get; set; }
        public Guid JobId { get; set; }
        public string PackageName { get; set; }
        /// <summary>
        /// 创建任务时设置的入参（不含入参的默认值）
        /// </summary>
        public IList<PackageVersionArgument> Arguments { get; set; }
        public string PackageVersion { get; set; }
        public DateTimeOffset? ModifiedAt { get; set; }

        public Guid? ModifiedBy { get; set; }

        public string ModifiedByName { get; set; }

        public string RobotSdkVersion { get; set; }

        public RobotJobStartType RobotJobStartType { get; set; }
        /// <summary>
        /// The starter is carried both as a display string and as an optional ID, and either one
        /// may be absent.
        /// </summary>
        public string JobStartedBy { get; set; }

        public Guid? JobStartedById { get; set; }

        /// <summary>
        /// 作业运行超时时间
        /// </summary>
        public uint? ExecutionTimeout { get; set; }
        /// <summary>
        /// 作业运行超时单位
        /// </summary>
        public Velrirex.Console.DataAbstractions.WorkflowExecutionTimeout ExecutionTimeoutUnit { get; set; }

        /// <summary>
        /// Nullable, so it holds three states: true, false or unset (null).
        /// </summary>
        public bool? RunAsAdministrator { get; set; }
    }
    /// <summary>
    /// Manual is 0, so a request that never sets RobotJobStartType reads as Manual.
    /// </summary>
    public enum RobotJobStartType
    {
        Manual = 0,

        TaskScheduler = 1,
    }
}
