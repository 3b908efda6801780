/*
 * Carries everything needed to create a run instance on a robot: the workflow, job, package and
 * version to run, its arguments, time limit, tags and properties. It also carries creation and
 * modification audit fields supplied by the caller. Ids are marked with GuidNotEmpty, while the
 * time limit and collections are marked with Range and CollectionCount, all reporting localized
 * Resource messages.
 */
using Velrirex.Console.ClusterServices.PackageService;
using Velrirex.Console.DataAbstractions;
using Velrirex.Console.Localization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Velrirex.Console.ClusterServices.RobotService.V1.DTO.Request
{
    public class CreateRunInstanceRequestDTO
    {
        /// <summary>
        /// Guid is a value type and defaults to Guid.Empty when a client omits it, so Required
        /// would never fail on these fields. That is why a separate GuidNotEmpty attribute marks
        /// each mandatory id.
        /// </summary>
        [Description("id")]
        [GuidNotEmpty(ErrorMessageResourceName = nameof(Resource.ParameterCanNotBeNull),
            ErrorMessageResourceType = typeof(Resource))]
        public Guid Id { get; set; }
        [Description("name")]
        public string Name { get; set; }
        [Description("Arguments")]
        public IList<PackageVersionArgument> Arguments { get; set; }
        [Description("workflow id")]
        [GuidNotEmpty(ErrorMessageResourceName = nameof(Resource.ParameterCanNotBeNull),
            ErrorMessageResourceType = typeof(Resource))]
        public Guid WorkflowId { get; set; }
        [Description("Job id")]
        [GuidNotEmpty(ErrorMessageResourceName = nameof(Resource.ParameterCanNotBeNull),
            ErrorMessageResourceType = typeof(Resource))]
        public Guid JobId { get; set; }
        /// <summary>
        /// An omitted value deserializes to 0, which matches the default stated in the description.
        /// </summary>
        [Description("retry count, default 0")]
        public int RetryCount { get; set; }
        [Description("robot id")]
        [GuidNotEmpty(ErrorMessageResourceName = nameof(Resource.ParameterCanNotBeNull),
            ErrorMessageResourceType = typeof(Resource))]
        public Guid RobotId { get; set; }
        [Description("message")]
        public string Message { get; set; }
        [Description("package id")]
        [GuidNotEmpty(ErrorMessageResourceName = nameof(Resource.ParameterCanNotBeNull),
            ErrorMessageResourceType = typeof(Resource))]
        public Guid PackageId { get; set; }
        [Description("package version id")]
        [GuidNotEmpty(ErrorMessageResourceName = nameof(Resource.ParameterCanNotBeNull),
            ErrorMessageResourceType = typeof(Resource))]
        public Guid PackageVersionId { get; set; }
        /// <summary>
        /// Range allows 0 through int.MaxValue inclusive, so -1 fails while 0 passes. At 2147483647
        /// seconds, the upper limit is roughly 68 years.
        /// </summary>
        [Description("max run time. a time period expressed in 1-second units. max 2147483647")]
        [Range(0, int.MaxValue,
            ErrorMessageResourceName = nameof(Resource.ParameterInvalidValue),
            ErrorMessageResourceType = typeof(Resource))]
        public int MaxRunSeconds { get; set; }
        [Description("descriptione")]
        public string Description { get; set; }
        /// <summary>
        /// Tags and Properties have no Required attribute, so null passes that check.
        /// CollectionCount is given 20 as the limit for each.
        /// </summary>
        [Description("tags, max 20 tags")]
        [CollectionCount(20, "max 20 tags",
            ErrorMessageResourceName = nameof(Resource.ParameterMaximumLimit),
            ErrorMessageResourceType = typeof(Resource))]
        public IList<string> Tags { get; set; }
        [Description("max 20 Properties.")]
        [CollectionCount(20, "max 20 properties",
            ErrorMessageResourceName = nameof(Resource.ParameterMaximumLimit),
            ErrorMessageResourceType = typeof(Resource))]
        public IDictionary<string, string> Properties { get; set; }
        /// <summary>
        /// CreatedAt is a non-nullable DateTimeOffset, so an omitted value arrives as
        /// DateTimeOffset.MinValue rather than null. The Modified fields below are nullable and may
        /// be absent.
        /// </summary>
        [Description("create time")]
        public DateTimeOffset CreatedAt { get; set; }
        /// <summary>
        /// Unlike ModifiedBy, the creator id is mandatory and marked the same way as the other ids.
        /// </summary>
        [Description("creater id")]
        [GuidNotEmpty(ErrorMessageResourceName = nameof(Resource.ParameterCanNotBeNull),
            ErrorMessageResourceType = typeof(Resource))]
        public Guid CreatedBy { get; set; }
        [Description("creater name")]
        public string CreatedByName { get; set; }
        [Description("modify time")]
        public DateTimeOffset? ModifiedAt { get; set; }
        [Description("modifier id")]
        public Guid? ModifiedBy { get; set; }
        [Description("modifier name")]
        public string ModifiedByName { get; set; }
    }
}
