/*
 * Wraps one UpdateDeviceInfoRequest as the body of a device-info report.
 */
namespace Velrirex.Console.ClusterServices.RobotService.DTO.Request
{
    public class RobotDeviceInfoRequestDTO
    {
        public UpdateDeviceInfoRequest DeviceInfoRequest { get; set; }
    }
}
