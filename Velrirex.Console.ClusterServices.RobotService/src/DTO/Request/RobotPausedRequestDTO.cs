/*
 * Names the run instance, robot and job involved when a robot reports pausing.
 */
namespace Velrirex.Console.ClusterServices.RobotService.DTO.Request
{
    public class RobotPausedRequestDTO
    {
        public Guid RunInstanceId { get; set; }

        public Guid RobotId { get; set; }

        public Guid JobId { get; set; }
    }
}
