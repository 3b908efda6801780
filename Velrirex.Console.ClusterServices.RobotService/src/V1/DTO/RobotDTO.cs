/*
 * Presents a robot to API callers: its ids, tenant and resource group, SKUs, version, license and
 * connection status, scope, audit fields and ETag. Unlike the V1 RobotEntity, ConsoleManagement
 * and ConnectionString carry no JsonIgnore here, so they appear in serialized output together with
 * ClientSecret.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Velrirex.Console.ClusterServices.RobotService.V1.Entity;
using Velrirex.Console.DataAbstractions;

namespace Velrirex.Console.ClusterServices.RobotService.V1.DTO
{
    public class RobotDTO
    {
        [Description("robot id")]
        public Guid Id { get; set; }
        [Description("resource group id")]
        public Guid ResourceGroupId { get; set; }
        [Description("tenant id")]
        public Guid TenantId { get; set; }
        /// <summary>
        /// CollectionCount is given a limit of 20 here without any Resource message, unlike in the
        /// request DTOs.
        /// </summary>
        [Description("max 20 Properties.")]
        [CollectionCount(20, "max 20 properties.")]
        public IDictionary<string, string> Properties { get; set; }
        [Description("tags")]
        public IList<string> Tags { get; set; }
        [Description("robot console activated sku")]
        public string ServerSku { get; set; }
        [Description("robot version")]
        public string Version { get; set; }
        [Description("determine whether it can be scheduled by the console,")]
        public RobotManagedStatus ConsoleManagement { get; set; }
        [Description("robot client activiated sku")]
        public string ClientSku { get; set; }
        [Description("robot name")]
        public string Name { get; set; }
        [Description("the description")]
        public string Description { get; set; }

        /// <summary>
        /// Null when the robot has no pool key.
        /// </summary>
        [Description("license pool key")]
        public Guid? LicensePoolKey { get; set; }

        [Description("client secret")]
        public string ClientSecret { get; set; }

        [Description(
            "robot license status. Unlicensed|Clientlicensed|Serverlicensed|Duplicatelicensed|PoolLicensed")]
        public RobotLicenseStatus LicenseStatus { get; set; }

        [Description("robot status. Disconnected|Ready|Busy")]
        public RobotStatus Status { get; set; }

        [Description("etag")]
        public string ETag { get; set; }

        [Description("created time")]
        public DateTimeOffset CreatedAt { get; set; }

        [Description("robot scope. ResourceGroup|Tenant")]
        public RobotScope Scope { get; set; }

        [Description("creater id")]
        public Guid CreatedBy { get; set; }

        [Description("creater name")]
        public string CreatedByName { get; set; }

        /// <summary>
        /// The Modified fields are nullable and stay null until set.
        /// </summary>
        [Description("modified time")]
        public DateTimeOffset? ModifiedAt { get; set; }

        [Description("modifier id")]
        public Guid? ModifiedBy { get; set; }

        [Description("modifier name")]
        public string ModifiedByName { get; set; }
        [Description("ConnectionString")]
        public string ConnectionString { get; set; }
        
        /// <summary>
        /// These three members are computed and read-only. ParentResourceId reads TenantId, while
        /// ParentResourceType always returns "Department".
        /// </summary>
        public string ResourceType => "Robot";
        public Guid ParentResourceId => TenantId;
        public string ParentResourceType => "Department";
    }
}
