namespace Velrirex.Console.ClusterServices.RobotService.Enums
{
    /// <summary>
    /// Normal is 0, Maintaining is 1.
    /// </summary>
    public enum RobotMaintainStatus
    {
        /// <summary>
        /// 正常
        /// </summary>
        Normal,
        /// <summary>
        /// 维护中
        /// </summary>
        Maintaining
    }
}
