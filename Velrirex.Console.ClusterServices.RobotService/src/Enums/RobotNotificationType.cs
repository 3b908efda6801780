namespace Velrirex.Console.ClusterServices.RobotService.Enums
{
    /// <summary>
    /// Numbers are explicit, so members can be reordered without changing their values.
    /// </summary>
    public enum RobotNotificationType
    {
        /// <summary> 任务执行成功 </summary>
        RunInstanceSuccess = 0,

        /// <summary> 任务执行被取消 </summary>
        RunInstanceCancelled = 1,

        /// <summary> 任务执行失败 </summary>
        RunInsatnceFailed = 2,

        /// <summary> 资源组超过预设阈值 </summary>
        ExceededHardwareThreshold = 3,

        /// <summary> 上线了 </summary>
        StatusChangeToConnected = 4,

        /// <summary> 离线了 </summary>
        StatusChangeToDisconnected = 5,

        /// <summary> 被占用了 </summary>
        StatusChangeToBusy = 6,
    }
}
