/*
 * Declares short-backed enums for job status, job source and recording mode. Several members are
 * aliases that share another member's value, so they compare equal and cannot be told apart once
 * stored.
 */
namespace BraleVex.DataContract.Robot.Enums
{
    /// <summary>
    /// 作业状态
    /// </summary>
    public enum JobStatus : short
    {
        None = 0,
        Running = 1,
        Paused = 2,
        Completed = 3,
        Failed = 4,
        InWaitingQueue = 5,
        Preparing = 6,
        Aborted = 7,
        Cancelled = 8,
        Aborting = 9,
        PreparingRequired = 10,
        Pausing = 11
    }

    /// <summary>
    /// 作业来源
    /// </summary>
    public enum JobSource : short
    {
        LocalDgs = 0,
        OnlineDgs = 1,
        Console = 2,
        ProjectFolder = 3,
        Marketplace = 4,
        DgsFile = 5,
        /// <summary>
        /// The same source as ProjectFolder
        /// </summary>
        Velrirex = ProjectFolder
    }

    /// <summary>
    /// 录制模式: which executions keep their recordings.
    /// </summary>
    public enum JobVideoRecordType : short
    {
        All = 0,
        ExecutionSucceeded = 1,
        ExecutionFailed = 2,
        /// <summary>
        /// Each name from here down is an alias equal to 0, 1 or 2, so a stored value does not
        /// record which name was used.
        /// </summary>
        Success = ExecutionSucceeded,
        Failure = ExecutionFailed,
        AlwaysRecord = All,
        Together = All,
        Basic = All,
        任务结束后 = All,
    }
}
