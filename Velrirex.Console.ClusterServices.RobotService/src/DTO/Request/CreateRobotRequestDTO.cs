using Velrirex.Console.ClusterServices.RobotService.Enums;
using Velrirex.Console.DataAbstractions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Velrirex.Console.Localization;

namespace Velrirex.Console.ClusterServices.RobotService.DTO.Request
{
    /// <summary>
    /// Robot DTO for robot API service.
    /// </summary>
    public class CreateRobotRequestDTO
    {
        /// <summary>
        /// robot identity
        /// </summary>
        public Guid? Id { get; set; }

        /// <summary>
        /// robot name
        /// </summary>
        [Description("robot name")]
        [Required(ErrorMessageResourceName = "ParameterCanNotBeNull", ErrorMessageResourceType = typeof(Resource))]
        [MaxLength(100, ErrorMessageResourceName = "ParameterMaximumLimit", ErrorMessageResourceType = typeof(Resource))]
        public string Name { get; set; }

        /// <summary>
        /// robot description
        /// </summary>
        [Description("robot description")]
        [MaxLength(200, ErrorMessageResourceName = "ParameterMaximumLimit", ErrorMessageResourceType = typeof(Resource))]
        public string Description { get; set; }

        /// <summary>
        /// tags, max 20 tags
        /// </summary>
        [Description("tags, max 20 tags")]
        [CollectionCount(20, "max 20 tags", ErrorMessageResourceName = "ParameterMaximumLimit", ErrorMessageResourceType = typeof(Resource))]
        public IList<string> Tags { get; set; }

        /// <summary>
        /// License pool the new robot draws its license from. Null means no pool. Name must be 1 to
        /// 100 characters, Description at most 200, and Tags at most 20 entries.
        /// </summary>
        [Description("license pool key")]
        public Guid? LicensePoolKey { get; set; }

        /// <summary>
        /// deprecated. unused now
        /// email recipient when robot hardware resource usage exceeded threshold
        /// </summary>
        [Description("email recipient when robot hardware resource usage exceeded threshold")]
        [Obsolete]
        public string RecipientWhenExceeded { get; set; }

        /// <summary>
        /// abort robot current running job if set to true
        /// </summary>
        [Description("abort robot current running job if set to true")]
        public bool? AbortCurrentJob { get; set; }

        /// <summary>
        /// threshold settings on properity names are 'cpu','memory','io','network',unit in %,%,time/s, kb/s
        /// </summary>
        [Description("threshold settings on properity names are 'cpu','memory','io','network',unit in %,%,time/s, kb/s")]
        [Obsolete]
        public Dictionary<string, int?> ThresholdSettings { get; set; }

        /// <summary>
        /// listening status when collecting hardware resource usage.
        /// </summary>
        /// <value>The listening status.</value>
        [Obsolete]
        public IEnumerable<RobotStatus> ListeningStatus { get; set; }

        /// <summary>
        /// robot console activated sku
        /// </summary>
        public string ServerSku { get; set; }

        /// <summary>
        /// Gets or sets the company id.
        /// </summary>
        public Guid? CompanyId { get; set; }

        /// <summary>
        /// department id
        /// </summary>
        public Guid? DepartmentId { get; set; }
    }
}
