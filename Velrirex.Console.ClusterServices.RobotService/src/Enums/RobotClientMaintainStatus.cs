namespace Velrirex.Console.ClusterServices.RobotService.Enums;

/// <summary>
/// Normal is 0 and Upgrading is 1.
/// </summary>
public enum RobotClientMaintainStatus
{
    /// <summary>
    /// 正常
    /// </summary>
    Normal,
    /// <summary>
    /// 正在升级
    /// </summary>
    Upgrading
}
