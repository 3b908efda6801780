namespace Velrirex.Console.ClusterServices.RobotService.DTO
{
    /// <summary>
    /// 0 means not in effect and 1 means in effect.
    /// </summary>
    public enum ConfigState
    {
        /// <summary>
        /// 未生效
        /// </summary>
        NotEffective = 0,
        /// <summary>
        /// 已生效
        /// </summary>
        Effective = 1,
    }
}
