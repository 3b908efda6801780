namespace Velrirex.Console.ClusterServices.RobotService.Enums
{
    /// <summary>
    /// 机器人是否被托管状态
    /// </summary>
    public enum RobotManagedStatus
    {
        /// <summary>
        /// 托管
        /// </summary>
        Managed,
        /// <summary>
        /// 未被托管
        /// </summary>
        Unmanaged,
        /// <summary>
        /// 未设置
        /// </summary>
        NA
    }
}
