namespace Velrirex.Console.ClusterServices.RobotService.Enums
{
    /// <summary>
    /// 共享目标类型
    /// </summary>
    public enum ShareScopeType
    {
        /// <summary>
        /// 部门
        /// </summary>
        Department,
    }
}
