/*
 * Carries a list of robot local task schedulers to sync.
 */
namespace Velrirex.Console.ClusterServices.RobotService.DTO.Request
{
    public class SyncRobotLocalTaskSchedulerRequestDTO
    {
        public List<RobotLocalTaskSchedulerDTO> TaskSchedulers { get; set; }
    }
}
