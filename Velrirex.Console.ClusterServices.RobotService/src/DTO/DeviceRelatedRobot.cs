using Velrirex.Console.ClusterServices.RobotService.Enums;
using System;

namespace Velrirex.Console.ClusterServices.RobotService.DTO
{
    /// <summary>
    /// One robot running on a device. It carries that robot's connection status and license status
    /// so the device view needs no second lookup.
    /// </summary>
    public class DeviceRelatedRobot
    {
        /// <summary>
        /// Robot Id
        /// </summary>
        public Guid RobotId { get; set; }

        /// <summary>
        /// Robot Name
        /// </summary>
        public string RobotName { get; set; }

        /// <summary>
        /// Windows User Name
        /// </summary>
        public string WindowsUserName { get; set; }

        /// <summary>
        /// Robot Status
        /// </summary>
        public RobotStatus RobotStatus { get; set; }

        /// <summary>
        /// Robot License Status
        /// </summary>
        public RobotLicenseStatus RobotLicenseStatus { get; set; }
    }
}
