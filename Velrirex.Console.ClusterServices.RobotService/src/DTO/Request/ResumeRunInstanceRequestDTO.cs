/*
 * Request bodies naming a run instance to resume; the sync variant adds a MessageId.
 */
namespace Velrirex.Console.ClusterServices.RobotService.DTO.Request
{
    public class ResumeRunInstanceRequestDTO
    {
        public Guid? RunInstanceId { get; set; }
    }

    public class ResumeRunInstanceSyncRequestDTO : ResumeRunInstanceRequestDTO
    {
        public Guid MessageId { get; set; }
    }
}
