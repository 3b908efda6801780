using System;
using System.Collections.Generic;

namespace Velrirex.Console.ClusterServices.RobotService.DTO
{
    /// <summary>
    /// Basic device details for display. ResourceType is fixed to "Device", and it is computed, so
    /// a deserializer cannot change it. The list properties stay null unless they are filled.
    /// </summary>
    public class DeviceBasicInfoDTO
    {
        /// <summary>
        /// id
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Device Name
        /// </summary>
        public string DeviceName { get; set; }

        /// <summary>
        /// Robot Num
        /// </summary>
        public int RobotNum { get; set; }

        /// <summary>
        /// Ip Address
        /// </summary>
        public List<string> IpAddress { get; set; }

        /// <summary>
        /// Operating System
        /// </summary>
        public string OperatingSystem { get; set; }

        /// <summary>
        /// Hardware Usage Details
        /// </summary>
        public List<string> HardwareUsageDetails { get; set; }

        /// <summary>
        /// Processor Name
        /// </summary>
        public string ProcessorName { get; set; }

        /// <summary>
        /// Memory Usage Details
        /// </summary>
        public string MemoryUsageDetails { get; set; }

        /// <summary>
        /// Running Time
        /// </summary>
        public string RunningTime { get; set; }

        /// <summary>
        /// Device Tags
        /// </summary>
        public string DeviceTags { get; set; }

        /// <summary>
        /// Gets the resource type.
        /// </summary>
        public string ResourceType => "Device";
    }
}
