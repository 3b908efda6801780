/*
 * Job status values stored as short, and the sources a job can come from.
 */
using Velrirex.Robot.Common.Enums;

namespace Velrirex.Robot.Service.Abstractions.Model
{
    /// <summary>
    /// Every value is written out, so reordering the members does not change their numbers.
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
}
