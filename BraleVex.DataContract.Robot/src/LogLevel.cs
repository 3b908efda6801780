namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// 日志级别, ordered by severity.
    /// </summary>
    public enum LogLevel
    {
        Debug = 0,
        Info = 1,
        Error = 2
    }

    public enum LogType
    {
        System = 0,
        LogActivity = 1
    }
}
