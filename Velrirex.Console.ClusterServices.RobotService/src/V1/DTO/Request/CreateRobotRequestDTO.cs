/*
 * Carries the input for creating a robot, with validation attributes whose error messages come
 * from localized Resource strings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Velrirex.Console.DataAbstractions;
using Velrirex.Console.Localization;

namespace Velrirex.Console.ClusterServices.RobotService.V1.DTO.Request
{
    public class CreateRobotRequestDTO
    {
        /// <summary>
        /// Required rejects null, empty and whitespace-only names. MaxLength 30 counts characters,
        /// so a 31-character name fails.
        /// </summary>
        [Description("robot name")]
        [Required(ErrorMessageResourceName = nameof(Resource.ParameterCanNotBeNull),
            ErrorMessageResourceType = typeof(Resource))]
        [MaxLength(30,
            ErrorMessageResourceName = nameof(Resource.ParameterMaximumLimit),
            ErrorMessageResourceType = typeof(Resource))]
        public string Name { get; set; }

        /// <summary>
        /// Optional: null passes MaxLength, and only text over 200 characters fails.
        /// </summary>
        [Description("robot description")]
        [MaxLength(200,
            ErrorMessageResourceName = nameof(Resource.ParameterMaximumLimit),
            ErrorMessageResourceType = typeof(Resource))]
        public string Description { get; set; }

        /// <summary>
        /// No Required attribute is applied, so a null list passes that check. CollectionCount is
        /// given 20 as its limit.
        /// </summary>
        [Description("tags, max 20 tags")]
        [CollectionCount(20, "max 20 tags",
            ErrorMessageResourceName = nameof(Resource.ParameterMaximumLimit),
            ErrorMessageResourceType = typeof(Resource))]
        public IList<string> Tags { get; set; }

        [Description("max 20 Properties.")]
        [CollectionCount(20, "max 20 properties.",
            ErrorMessageResourceName = nameof(Resource.ParameterMaximumLimit),
            ErrorMessageResourceType = typeof(Resource))]
        public IDictionary<string, string> Properties { get; set; }

        /// <summary>
        /// Optional; null means no pool key is given.
        /// </summary>
        [Description("license pool key")] 
        public Guid? LicensePoolKey { get; set; }
    }
}
