namespace BraleVex.DataContract.Robot.Enums
{
    /// <summary>
    /// 机器人与Console的连接状态
    /// </summary>
    public enum RobotConnectionStatus
    {
        Unbound = 0,
        Connected = 1,
        Disconnected = 2,
    }

    /// <summary>
    /// 激活方式; None means it has not been activated.
    /// </summary>
    public enum ActivateTypes
    {
        None = 0,
        Local = 1,
        Console = 2,
    }

    /// <summary>
    /// 机器人版本类型
    /// </summary>
    public enum RobotType
    {
        None = 0,
        Community = 1,
        Enterprise = 2
    }
}
