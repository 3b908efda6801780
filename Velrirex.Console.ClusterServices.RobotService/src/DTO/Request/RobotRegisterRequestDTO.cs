/*
 * Holds what a robot presents when registering: its robot and SDK versions, its machine code and
 * its license string.
 */
namespace Velrirex.Console.ClusterServices.RobotService.DTO.Request
{
    public class RobotRegisterRequestDTO
    {
        public string RobotVersion { get; set; }

        /// <summary>
        /// 2024-02-22
        /// </summary>
        public string SdkVersion { get; set; }

        public string MachineCode { get; set; }

        public string License { get; set; }
    }
}
