namespace Velrirex.Robot.ConsoleAPI.Belretec.DTO
{
    /// <summary>
    /// Explicit values 0 to 2 rise with severity, Debug lowest.
    /// </summary>
    enum LogLevel
    {
        /// <summary>
        /// 调试
        /// </summary>
        Debug = 0,

        /// <summary>
        /// 信息
        /// </summary>
        Info = 1,

        /// <summary>
        /// 错误
        /// </summary>
        Error = 2
    }
}
