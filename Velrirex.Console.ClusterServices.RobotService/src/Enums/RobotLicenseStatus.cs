namespace Velrirex.Console.ClusterServices.RobotService.Enums
{
    /// <summary>
    /// 机器人授权状态
    /// </summary>
    public enum RobotLicenseStatus
    {
        /// <summary>
        /// 没有授权
        /// </summary>
        Unlicensed,
        /// <summary>
        /// 客户端授权
        /// </summary>
        ClientLicensed,
        /// <summary>
        /// 服务器授权
        /// </summary>
        ServerLicensed,
        /// <summary>
        /// 重复授权
        /// </summary>
        DuplicateLicensed,
        /// <summary>
        /// 浮动授权
        /// </summary>
        PoolLicensed
    }
}
