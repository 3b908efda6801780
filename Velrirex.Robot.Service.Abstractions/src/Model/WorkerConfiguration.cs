/*
 * Worker settings. ExecutorTimeout defaults to 10 when not configured.
 */
namespace Velrirex.Robot.Service.Abstractions.Model
{
    public class WorkerConfiguration
    {
        public int ExecutorTimeout { get; set; } = 10;
    }
}
