namespace Velrirex.Console.ClusterServices.RobotService.V1.Entity;

/// <summary>
/// ResourceGroup is 0 and Tenant is 1.
/// </summary>
public enum RobotScope
{
    /// <summary> 资源组范围 </summary>
    ResourceGroup = 0,

    /// <summary> 租户范围 </summary>
    Tenant,
}

/// <summary>
/// 机器人托管状态
/// </summary>
public enum RobotManagedStatus
{
    /// <summary>
    /// Kept aligned with the numbering of the Enums namespace copy, Managed 0 and Unmanaged 1.
    /// </summary>
    Managed,
    Unmanaged
}

/// <summary>
/// Values must match the Enums namespace copy, from Unlicensed 0 to PoolLicensed 4.
/// </summary>
public enum RobotLicenseStatus
{
    /// <summary>没有授权</summary>
    Unlicensed,

    /// <summary>客户端授权</summary>
    ClientLicensed,

    /// <summary>服务器授权</summary>
    ServerLicensed,

    /// <summary>重复授权</summary>
    DuplicateLicensed,

    /// <summary>
    /// Value 4.
    /// </summary>
    PoolLicensed
}

/// <summary>
/// 机器人连接状态。
/// Core的新版值必须保持向下兼容
/// </summary>
public enum RobotStatus
{
    /// <summary>离线, 未确定 busy or ready</summary>
    Disconnected, // 0,

    /// <summary>在线, 空闲</summary>
    Ready, // 1

    /// <summary>在线, 忙碌, </summary>
    Busy // 错了, 13的时候就已经按照在线忙碌定义了
    /*==========13 update, 13的时候可以再返回离线忙碌， busy 不在用了==========*/
}
