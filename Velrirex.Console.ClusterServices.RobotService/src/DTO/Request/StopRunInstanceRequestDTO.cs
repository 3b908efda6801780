/*
 * Requests to stop a robot's run instance; the sync variant adds a MessageId.
 */
namespace Velrirex.Console.ClusterServices.RobotService.DTO.Request
{

    /// <summary>
    /// 控制台下发的某个机器人停止任务实例的请求
    /// </summary>
    public class StopRunInstanceRequestDTO
    {
        public Guid? RunInstanceId { get; set; }

        // 设置为是, 会员端只停止自建作业的当前任务实例
        public bool IsOnlyStopConsoleJob { get; set; }
    }

    /// <summary>
    /// Inherits both stop fields and adds an identifier for this one message.
    /// </summary>
    public class StopRunInstanceSyncRequestDTO : StopRunInstanceRequestDTO
    {
        public Guid MessageId { get; set; }
    }
}
