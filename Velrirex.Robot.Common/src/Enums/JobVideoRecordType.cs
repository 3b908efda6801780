/*
 * Short-backed video recording choices; aliases share values, so value 0 has five names.
 */
namespace Velrirex.Robot.Common.Enums
{
    public enum JobVideoRecordType: short
    {
        All = 0,
        ExecutionSucceeded = 1,
        ExecutionFailed = 2,
        Success = ExecutionSucceeded,
        Failure = ExecutionFailed,
        AlwaysRecord = All,
        Together = All,
        Basic = All,
        任务结束后 = All,
    }
}
