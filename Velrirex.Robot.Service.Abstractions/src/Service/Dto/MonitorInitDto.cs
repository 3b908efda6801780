/*
 * Holds a user configuration, a machine code and a robot version string, each unset until
 * assigned.
 */
using Velrirex.Robot.Common;
using Velrirex.Robot.Service.Abstractions.Model;

namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class MonitorInitDto
    {
        public UserConfig UserConfig { get; set; }
        public string MachineCode { get; set; }
        public string RobotVersion { get; set; }
    }
}
