/*
 * Describes a device that robots are linked to through Robots, with identifying strings capped at
 * 255 characters by StringLength, its IP addresses and its start time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Velrirex.Console.ClusterServices.RobotService.Entity
{
    public class DeviceEntity
    {
        public Guid Id { get; set; }
        [StringLength(255)]
        public string DeviceId { get; set; }
        [StringLength(255)]
        public string DeviceName { get; set; }
        [StringLength(255)]
        public string OperatingSystem { get; set; }
        public List<string> IpAddress { get; set; }
        [StringLength(255)]
        public string ProcessorName { get; set; }
        public DateTimeOffset DeviceStartTime { get; set; }
        public virtual List<RobotEntity> Robots { get; set; }
        /// <summary>
        /// Unlike the other text fields, DeviceTags has no StringLength cap.
        /// </summary>
        public string DeviceTags { get; set; }
    }
}
