using Velrirex.Console.ClusterServices.PackageService;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Velrirex.Console.ClusterServices.RobotService.DTO
{
    /// <summary>
    /// Robot DTO for robot API service.
    /// </summary>
    public class RobotRunInstanceDTO
    {
        /// <summary>
        /// id
        /// </summary>
        [Description("id")]
        public Guid Id { get; set; }

        /// <summary>
        /// name
        /// </summary>
        [Description("name")]
        public string Name { get; set; }

        /// <summary>
        /// descriptione
        /// </summary>
        [Description("descriptione")]
        public string Description { get; set; }

        /// <summary>
        /// Arguments
        /// </summary>
        [Description("Arguments")]
        public IList<PackageVersionArgument> Arguments { get; set; }

        /// <summary>
        /// start time
        /// </summary>
        [Description("start time")]
        public DateTimeOffset? StartedAt { get; set; }

        /// <summary>
        /// end time
        /// </summary>
        [Description("end time")]
        public DateTimeOffset? FinishedAt { get; set; }

        /// <summary>
        /// work flow id
        /// </summary>
        [Description("work flow id")]
        public Guid WorkflowId { get; set; }

        /// <summary>
        /// job id
        /// </summary>
        [Description("job id")]
        public Guid JobId { get; set; }

        /// <summary>
        /// retry count
        /// </summary>
        [Description("retry count")]
        public int RetryCount { get; set; }

        /// <summary>
        /// robot id
        /// </summary>
        [Description("robot id")]
        public Guid RobotId { get; set; }

        /// <summary>
        /// state, enum=Created|Running|Failed|Succeeded
        /// </summary>
        [Description("state, enum=Created|Running|Failed|Succeeded")]
        public string State { get; set; }

        /// <summary>
        /// message
        /// </summary>
        [Description("message")]
        public string Message { get; set; }

        /// <summary>
        /// package id
        /// </summary>
        [Description("package id")]
        public Guid PackageId { get; set; }

        /// <summary>
        /// package name
        /// </summary>
        [Description("package name")]
        public string PackageName { get; set; }

        /// <summary>
        /// package version id
        /// </summary>
        [Description("package version id")]
        public Guid PackageVersionId { get; set; }

        /// <summary>
        /// package version
        /// </summary>
        [Description("package version")]
        public string PackageVersion { get; set; }

        /// <summary>
        /// max run time.
        /// </summary>
        [Description("max run time.")]
        public int? MaxRunSeconds { get; set; }

        /// <summary>
        /// create at
        /// </summary>
        [Description("create at")]
        public DateTimeOffset CreatedAt { get; set; }

        /// <summary>
        /// creater id
        /// </summary>
        [Description("creater id")]
        public Guid CreatedBy { get; set; }

        /// <summary>
        /// creater name
        /// </summary>
        [Description("creater name")]
        public string CreatedByName { get; set; }

        /// <summary>
        /// modify time
        /// </summary>
        [Description("modify time")]
        public DateTimeOffset? ModifiedAt { get; set; }

        /// <summary>
        /// modifier
        /// </summary>
        [Description("modifier")]
        public Guid? ModifiedBy { get; set; }

        /// <summary>
        /// modifier name
        /// </summary>
        [Description("modifier name")]
        public string ModifiedByName { get; set; }
    }
}
