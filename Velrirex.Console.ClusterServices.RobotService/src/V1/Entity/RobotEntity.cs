/*
 * Stores a V1 robot on top of CoreEntity<Guid>, with license, status, SKU, version and scope
 * fields.
 */
using System;
using Velrirex.Console.DataAbstractions;
using Newtonsoft.Json;

namespace Velrirex.Console.ClusterServices.RobotService.V1.Entity
{
    public class RobotEntity : CoreEntity<Guid>
    {
        public Guid? LicensePoolKey { get; set; }
        public int ClientIntegerId { get; set; }
        public string ClientSecret { get; set; }
        /// <summary>
        /// JsonIgnore keeps ConsoleManagement and ConnectionString out of Newtonsoft output for
        /// this entity, whereas RobotDTO carries both without the attribute.
        /// </summary>
        [JsonIgnore]
        public RobotManagedStatus ConsoleManagement { get; set; }
        public RobotStatus Status { get; set; }
        public RobotLicenseStatus LicenseStatus { get; set; }
        public string ServerSku { get; set; }
        public string ClientSku { get; set; }
        public string Version { get; set; }
        public RobotScope Scope { get; set; }
        [JsonIgnore]
        public string ConnectionString { get; set; }
    }
}
