using System;
using System.Collections.Generic;

namespace Velrirex.Console.ClusterServices.RobotService.DTO
{
    /// <summary>
    /// Device row for lists. It matches DeviceBasicInfoDTO and adds RobotNames, which is meant to
    /// agree with RobotNum. ResourceType is always "Device".
    /// </summary>
    public class DeviceDTO
    {
        /// <summary>
        /// id
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// DeviceName
        /// </summary>
        public string DeviceName { get; set; }

        /// <summary>
        ///  RobotNum
        /// </summary>
        public int RobotNum { get; set; }

        /// <summary>
        /// RobotNames
        /// </summary>
        public List<string> RobotNames { get; set; }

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
