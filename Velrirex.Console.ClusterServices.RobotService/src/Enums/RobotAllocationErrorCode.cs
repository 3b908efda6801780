namespace Velrirex.Console.ClusterServices.RobotService.Enums;

/// <summary>
/// Numbering starts at 1, so 0 is not a valid code; Unknown is fixed at 999 so new codes can be
/// added below it.
/// </summary>
public enum RobotAllocationErrorCode
{
    /// <summary>
    /// 未连接
    /// </summary>
    NotConnected = 1,

    /// <summary>
    /// 忙碌
    /// </summary>
    IsBusy = 2,

    /// <summary>
    /// 未被管理
    /// </summary>
    IsUnmanaged = 3,

    /// <summary>
    /// 未授权
    /// </summary>
    NoLicense = 4,

    /// <summary>
    /// 维护状态
    /// </summary>
    IsMaintaining = 5,

    /// <summary>
    /// 在线机器人已经分配到了其他任务
    /// </summary>
    IsAllocateToOtherJob = 6,

    /// <summary>
    /// 机器人正在执行任务实例中
    /// </summary>
    HasRunningRunInstance = 7,

    /// <summary>
    /// The robot is disabled by tenant
    /// </summary>
    AssetInvalid = 8,
    /// <summary>
    /// Kept apart from the sequential codes so adding one never shifts it.
    /// </summary>
    Unknown = 999
}
