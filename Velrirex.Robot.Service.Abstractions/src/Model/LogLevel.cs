/*
 * Log severity levels, and the split between system logs and activity logs.
 */
namespace Velrirex.Robot.Service.Abstractions.Model
{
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
