namespace Velrirex.Robot.Common.Enums
{
    /// <summary>
    /// The explicit values matter if these are stored or sent; append new triggers rather than
    /// renumbering.
    /// </summary>
    public enum JobTriggeredType
    {
        /// <summary>
        /// 自动
        /// </summary>
        Monitor = 0,

        /// <summary>
        /// 远程触发
        /// </summary>
        Console = 1,

        /// <summary>
        /// 计划任务触发
        /// </summary>
        TaskScheduler = 2,

        /// <summary>
        /// 远程调用webapi
        /// </summary>
        WebApi = 3,

        /// <summary>
        /// Console调用webapi
        /// </summary>
        ConsoleApi = 4,
    }
}
