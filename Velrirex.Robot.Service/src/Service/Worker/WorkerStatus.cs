/*
 * Enumerates the two worker states, Busy and Idle.
 */
namespace Velrirex.Robot.Service.Worker
{
    public enum WorkerStatus
    {
        Busy,
        Idle
    }
}
