/*
 * Reports a run instance on a robot: the package and version it runs, its arguments, workflow and
 * job, retry count, time limit, state and message, start and finish times, and audit fields.
 * Unlike the create request, it carries no validation attributes, and it adds PackageName,
 * PackageVersion, State and the run times.
 */
using Velrirex.Console.ClusterServices.PackageService;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Velrirex.Console.ClusterServices.RobotService.V1.DTO
{
    public class RobotRunInstanceDTO
    {
        [Description("id")]
        public Guid Id { get; set; }
        [Description("name")]
        public string Name { get; set; }
        [Description("descriptione")]
        public string Description { get; set; }
        [Description("Arguments")]
        public IList<PackageVersionArgument> Arguments { get; set; }
        [Description("tags, max 20 tags")]
        public IList<string> Tags { get; set; }
        [Description("max 20 Properties.")]
        public IDictionary<string, string> Properties { get; set; }
        /// <summary>
        /// StartedAt and FinishedAt are nullable, so a run that has not started or finished can
        /// leave them null.
        /// </summary>
        [Description("start time")]
        public DateTimeOffset? StartedAt { get; set; }
        [Description("end time")]
        public DateTimeOffset? FinishedAt { get; set; }
        [Description("work flow id")]
        public Guid WorkflowId { get; set; }
        [Description("job id")]
        public Guid JobId { get; set; }
        [Description("retry count")]
        public int RetryCount { get; set; }
        [Description("robot id")]
        public Guid RobotId { get; set; }
        /// <summary>
        /// State is a free string rather than an enum. The description lists Created, Running,
        /// Failed and Succeeded, but nothing in this type restricts the value.
        /// </summary>
        [Description("state, enum=Created|Running|Failed|Succeeded")]
        public string State { get; set; }
        [Description("message")]
        public string Message { get; set; }
        [Description("package id")]
        public Guid PackageId { get; set; }
        [Description("package name")]
        public string PackageName { get; set; }
        [Description("package version id")]
        public Guid PackageVersionId { get; set; }
        [Description("package version")]
        public string PackageVersion { get; set; }
        /// <summary>
        /// This is measured in seconds and mirrors the create request's MaxRunSeconds, whose range
        /// is 0 to int.MaxValue.
        /// </summary>
        [Description("max run time. a time period expressed in 1-second units")]
        public int MaxRunSeconds { get; set; }
        [Description("create at")]
        public DateTimeOffset CreatedAt { get; set; }
        [Description("creater id")]
        public Guid CreatedBy { get; set; }
        [Description("creater name")]
        public string CreatedByName { get; set; }
        [Description("modify time")]
        public DateTimeOffset? ModifiedAt { get; set; }
        [Description("modifier")]
        public Guid? ModifiedBy { get; set; }
        [Description("modifier name")]
        public string ModifiedByName { get; set; }
    }
}
