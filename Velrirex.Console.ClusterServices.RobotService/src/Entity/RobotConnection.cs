/*
 * Records one robot's latest connection details, linked by RobotId and the Robot navigation:
 * machine code, SDK and robot versions, endpoint and last connect time.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Velrirex.Console.ClusterServices.RobotService.Entity
{
    public class RobotConnection
    {
        public Guid Id { get; set; }
        public RobotEntity Robot { get; set; }
        public Guid RobotId { get; set; }
        public string MachineCode { get; set; }
        public string SdkVersion { get; set; }
        public string Endpoint { get; set; }
        public string RobotVersion { get; set; }
        public DateTimeOffset LastConnectTime { get; set; }
    }
}
