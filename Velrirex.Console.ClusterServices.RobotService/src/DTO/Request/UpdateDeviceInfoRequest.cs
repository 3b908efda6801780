/*
 * Describes a robot's device: its id, name, OS, IP addresses, processor and boot time.
 */
using System.ComponentModel.DataAnnotations;

namespace Velrirex.Console.ClusterServices.RobotService.DTO.Request
{
    public class UpdateDeviceInfoRequest
    {
        /// <summary>
        /// When DataAnnotations validation runs, StringLength rejects a value longer than 255
        /// characters; a null value passes.
        /// </summary>
        [StringLength(255)]
        public string DeviceId { get; set; }
        [StringLength(255)]
        public string DeviceName { get; set; }
        [StringLength(255)]
        public string OperatingSystem { get; set; }
        public List<string> IpAddress { get; set; }// Array of IP addresses
        [StringLength(255)]
        public string ProcessorName { get; set; }
        public DateTimeOffset DeviceStartTime { get; set; }
    }
}
