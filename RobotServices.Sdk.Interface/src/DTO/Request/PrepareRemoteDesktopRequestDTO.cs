/*
 * Remote-desktop NAT host and port, both carried as strings.
 */
namespace RobotServices.Sdk.Interface.DTO.Request
{
    public class PrepareRemoteDesktopRequestDTO
    {
        public string NATHostName { get; set; }
        public string NATPort { get; set; }
    }
}
