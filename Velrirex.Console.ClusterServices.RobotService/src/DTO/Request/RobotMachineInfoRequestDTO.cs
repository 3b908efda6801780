/*
 * Carries the operating-system details a robot reports about its machine.
 */
using Velrirex.Console.ClusterServices.RobotService.Entity;

namespace Velrirex.Console.ClusterServices.RobotService.DTO.Request
{
    public class RobotMachineInfoRequestDTO
    {
        public OSInfo OSInfo { get; set; }
    }
}
