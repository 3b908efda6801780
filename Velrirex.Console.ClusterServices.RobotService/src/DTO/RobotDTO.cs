using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Velrirex.Console.ClusterServices.RobotService.Entity;
using Velrirex.Console.ClusterServices.RobotService.Enums;

namespace Velrirex.Console.ClusterServices.RobotService.DTO
{
    /// <summary>
    /// Robot API service data transfer object.
    /// </summary>
    public class RobotDTO
    {
        /// <summary>
        /// robot id
        /// </summary>
        [Description("robot id")]
        public Guid Id { get; set; }

        /// <summary>
        /// department id
        /// </summary>
        [Description("department id")]
        public Guid DepartmentId { get; set; }

        /// <summary>
        /// company id
        /// </summary>
        [Description("company id")]
        public Guid CompanyId { get; set; }

        /// <summary>
        /// tags
        /// </summary>
        [Description("tags")]
        public IList<string> Tags { get; set; }

        /// <summary>
        /// Server-side SKU, the one activated by the console. ServerSkuName holds its display name,
        /// and ClientSku is separate and comes from the robot client.
        /// </summary>
        [Description("robot console activated sku")]
        public string ServerSku { get; set; }

        /// <summary>
        /// robot console activated sku
        /// </summary>
        [Description("robot console activated sku")]
        public string ServerSkuName { get; set; }

        /// <summary>
        /// robot version
        /// </summary>
        [Description("robot version")]
        public string Version { get; set; }

        /// <summary>
        /// robot sdk version
        /// </summary>
        [Description("robot sdk version")]
        public string SdkVersion { get; set; }

        /// <summary>
        /// determine whether it can be scheduled by the console,
        /// </summary>
        [Description("determine whether it can be scheduled by the console,")]
        public RobotManagedStatus ConsoleManagement { get; set; }

        /// <summary>
        /// robot client activiated sku
        /// </summary>
        [Description("robot client activiated sku")]
        public string ClientSku { get; set; }

        /// <summary>
        /// robot name
        /// </summary>
        [Description("robot name")]
        public string Name { get; set; }

        /// <summary>
        /// the description
        /// </summary>
        [Description("the description")]
        public string Description { get; set; }

        /// <summary>
        /// license pool key
        /// </summary>
        [Description("license pool key")]
        public Guid? LicensePoolKey { get; set; }

        /// <summary>
        /// client secret
        /// </summary>
        [Description("client secret")]
        public string ClientSecret { get; set; }

        /// <summary>
        /// robot license status. Unlicensed|Clientlicensed|Serverlicensed|Duplicatelicensed|PoolLicensed
        /// </summary>
        [Description("robot license status. Unlicensed|Clientlicensed|Serverlicensed|Duplicatelicensed|PoolLicensed")]
        public RobotLicenseStatus LicenseStatus { get; set; }

        /// <summary>
        /// robot status. Disconnected|Ready|Busy
        /// </summary>
        [Description("robot status. Disconnected|Ready|Busy")]
        public RobotStatus Status { get; set; }

        /// <summary>
        /// created time
        /// </summary>
        [Description("created time")]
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
        /// modified time
        /// </summary>
        [Description("modified time")]
        public DateTimeOffset? ModifiedAt { get; set; }

        /// <summary>
        /// modifier id
        /// </summary>
        [Description("modifier id")]
        public Guid? ModifiedBy { get; set; }

        /// <summary>
        /// modifier name
        /// </summary>
        [Description("modifier name")]
        public string ModifiedByName { get; set; }

        /// <summary>
        /// ConnectionString
        /// </summary>
        [Description("ConnectionString")]
        public string ConnectionString { get; set; }
        
        /// <summary>
        /// last heartbeat time
        /// </summary>
        [Description("last heartbeat time")]
        public DateTimeOffset? LastHeartbeatTime { get; set; }

        /// <summary>
        /// parent id
        /// </summary>
        public Guid ParentId { get => DepartmentId; }

        /// <summary>
        /// parent resource type
        /// </summary>
        public string ParentResourceType { get => "Department"; }

        /// <summary>
        /// resource type
        /// </summary>
        public string ResourceType => "Robot";

        /// <summary>
        /// emails recipient when robot hardware resource usage exceeded threshold
        /// </summary>
        [Description("emails recipient when robot hardware resource usage exceeded threshold")]
        public List<string> ThresholdWarningEmails { get; set; }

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
        public Dictionary<string, int> ThresholdSettings { get; set; }

        /// <summary>
        /// Statuses during which hardware resource usage is collected. A null value means none were
        /// given.
        /// </summary>
        public IEnumerable<RobotStatus> ListeningStatus { get; set; }

        /// <summary>
        /// Gets or sets the maintain status.
        /// </summary>
        public RobotMaintainStatus MaintainStatus { get; set; }

        /// <summary>
        /// Gets or sets the client maintain status.
        /// </summary>
        public RobotClientMaintainStatus ClientMaintainStatus { get; set; }

        /// <summary>
        /// Gets or sets the OS info.
        /// </summary>
        public OSInfo OSInfo { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance can upgrad.
        /// </summary>
        public bool CanUpgrade { get; set; }

        /// <summary>
        /// Gets or sets the device id which can resolve resource usage info from MQ
        /// </summary>
        public Guid? CurrentDeviceId { get; set; }

        /// <summary>
        /// Remote client session state. It is nullable, and null means no session state is known.
        /// </summary>
        public RobotClientSessionState? ClientSessionState { get; set; }
    }
}
