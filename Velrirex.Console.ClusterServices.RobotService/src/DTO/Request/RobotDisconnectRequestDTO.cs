/*
 * Carries a disconnect reason, an optional reconnect delay and an optional error code.
 */
namespace Velrirex.Console.ClusterServices.RobotService.DTO.Request;

public class RobotDisconnectRequestDTO
{
    public string Reason { get; set; }

    public TimeSpan? NextReconnectTime { get; set; }

    public int? ErrorCode { get; set; }
}
