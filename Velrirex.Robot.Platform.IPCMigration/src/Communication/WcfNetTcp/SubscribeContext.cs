/*
 * Holds one subscriber's id, its callback endpoint and when it was last active, all as plain
 * settable properties.
 */
namespace Velrirex.Robot.Platform.IPCMigration.Communication.WcfNetTcp;

/// <summary>
/// 订阅者上下文
/// </summary>
public class SubscribeContext
{
    public string Id { get; set; }

    /// <summary>
    /// 订阅者实体
    /// </summary>
    public IWcfNetTcpCallback Callback { get; set; }

    public DateTime LastActiveTime { get; set; }
}
