namespace Velrirex.Robot.Common.Enums
{
    /// <summary>
    /// Service运行模式
    /// </summary>
    public enum ServiceRunMode
    {
        /// <summary>
        /// 交互模式
        /// </summary>
        System = 0,
        /// <summary>
        /// 非交互模式
        /// </summary>
        User = 1,
        Host = 2,
        Console = 3
    }
}
