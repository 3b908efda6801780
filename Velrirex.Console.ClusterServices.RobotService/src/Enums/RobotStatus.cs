namespace Velrirex.Console.ClusterServices.RobotService.Enums
{
    /// <summary>
    /// 机器人连接状态。
    /// Core的新版值必须保持向下兼容
    /// </summary>
    public enum RobotStatus
    {
        /// <summary>
        /// 离线, 未确定 busy or ready
        /// </summary>
        Disconnected, // 0

        /// <summary>
        /// 在线
        /// </summary>
        Ready, // 1

        /// <summary>
        /// 在线,并正在执行中, Console从13开始显示的忙碌
        /// </summary>
        Busy // 2
    }
}
