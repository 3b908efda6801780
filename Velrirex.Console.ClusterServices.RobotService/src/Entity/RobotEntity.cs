/*
 * Models a robot in the console together with the small types it owns. RobotEntity holds identity,
 * license and status fields, department and company ownership, the current device and connection,
 * and alert settings. ThresholdSettings decides whether a hardware heartbeat passes any configured
 * limit. OSInfo stores the reported machine name, user name and OS version.
 */
using System;
using System.Collections.Generic;
using Velrirex.Console.Framework.Entities;
using System.ComponentModel.DataAnnotations;
using Velrirex.Console.ClusterServices.RobotService.Enums;
using Newtonsoft.Json;

namespace Velrirex.Console.ClusterServices.RobotService.Entity
{
    public class RobotEntity : AuditingEntity<Guid>
    {
        public string Name { get; set; }

        public Guid? LicensePoolKey { get; set; }

        public int ClientIntegerId { get; set; }

        public string ClientSecret { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// JsonIgnore keeps this value out of Newtonsoft serialization, and the same applies to
        /// ConnectionString below.
        /// </summary>
        [JsonIgnore]
        public RobotManagedStatus ConsoleManagement { get; set; }

        public RobotStatus Status { get; set; }

        public RobotLicenseStatus LicenseStatus { get; set; }

        public RobotMaintainStatus MaintainStatus { get; set; }

        public RobotClientMaintainStatus ClientMaintainStatus { get; set; }

        public string ServerSku { get; set; }

        public string ClientSku { get; set; }
        public string Version { get; set; }
        public string SdkVersion { get; set; }

        [JsonIgnore]
        public string ConnectionString { get; set; }

        public Guid DepartmentId { get; set; }
        public Guid CompanyId { get; set; }

        /// <summary>
        /// ResourceType, ParentResourceId and ParentResourceType are computed and have no setters.
        /// The parent is always the owning department, read from DepartmentId.
        /// </summary>
        public string ResourceType => "Robot";

        public Guid ParentResourceId => DepartmentId;

        public string ParentResourceType => "Department";

        public ThresholdSettings ThresholdSettings { get; set; }
        public List<string> Recipients { get; set; }
        public ExceededAction ExceededAction { get; set; }

        public IEnumerable<RobotStatus> ListeningStatus { get; set; }
        public RobotClientSessionState? ClientSessionState { get; set; }
        public DateTimeOffset? LastHeartbeatTime { get; set; }
        public virtual List<ShareScope> ShareScopes { get; set; }

        /// <summary>
        /// Initialized to an empty list so tags can be added to a new robot without a null check.
        /// ShareScopes has no such default and may be null.
        /// </summary>
        public virtual List<RobotTag> RobotTags { get; set; } = new List<RobotTag>();
        public OSInfo OSInfo { get; set; }

        public virtual RobotConnection ConnectionInfo { get; set; }

        public virtual DeviceEntity CurrentDevice { get; set; }
        /// <summary>
        /// This is the key for CurrentDevice, and it is null when the robot is linked to no device.
        /// </summary>
        public Guid? CurrentDeviceId { get; set; }
        public bool CanUpgrade { get; set; }

        public string CurrentConfigId { get; set; }
    }

    public class OSInfo
    {
        public string MachineName { get; set; }
        public string UserName { get; set; }
        public string OSVersion { get; set; }
    }

    public class ThresholdSettings
    {
        public int? CPU { get; set; }
        public int? Memory { get; set; }
        public int? IO_Write { get; set; }
        public int? IO_Read { get; set; }
        public int? Network_Down { get; set; }
        public int? Network_Up { get; set; }

        /// <summary>
        /// Returns true at the first metric strictly above its limit, checked in the order CPU,
        /// Memory, IO write, IO read, network up, network down. A null limit skips that metric, and
        /// a null point returns false. Example: with a CPU limit of 80, point.CPU 85 gives true,
        /// while point.CPU 80 gives false because an equal value does not count.
        /// </summary>
        public bool IsExceeded(DTO.Request.HardwareResourceHeartbeat point)
        {
            if (point == null) { return false; }
            if (CPU != null && point.CPU > CPU) { return true; }
            if (Memory != null && point.Memory > Memory) { return true; }
            if (IO_Write != null && point.IO_Write > IO_Write) { return true; }
            if (IO_Read != null && point.IO_Read > IO_Read) { return true; }
            if (Network_Up != null && point.Network_Up > Network_Up) { return true; }
            if (Network_Down != null && point.Network_Down > Network_Down) { return true; }
            return false;
        }
    }
}
