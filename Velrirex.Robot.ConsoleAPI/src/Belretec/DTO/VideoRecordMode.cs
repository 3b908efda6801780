namespace Velrirex.Robot.ConsoleAPI.Belretec.DTO
{
    /// <summary>
    /// Explicit values 0 to 4; AlwaysRecord records every run, while AlwaysReport also uploads
    /// after success.
    /// </summary>
    enum VideoRecordMode
    {
        /// <summary>
        /// 从不录制
        /// </summary>
        NeverRecord = 0,

        /// <summary>
        /// 仅在成功时上报
        /// </summary>
        ReportOnlyWhenSucceeded = 1,

        /// <summary>
        /// 仅在失败时上报
        /// </summary>
        ReportOnlyWhenFailed = 2,

        /// <summary>
        /// 始终录制（执行成功后默认删除）
        /// </summary>
        AlwaysRecord = 3,

        /// <summary>
        /// 始终上报（执行成功后默认自动上报）
        /// </summary>
        AlwaysReport = 4
    }
}
