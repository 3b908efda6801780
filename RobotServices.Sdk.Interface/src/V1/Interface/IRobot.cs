/*
 * V1 robot command contract with no version tags. It starts a run from a V1 RunInstance, stops
 * with no request naming the run, reports server errors and pings.
 */
using Velrirex.Console.ClusterServices.ExecutionService.Abstractions.V1.Entity;
using System.Threading.Tasks;

namespace RobotServices.Sdk.Interface.V1.Interface
{
    public interface IRobot
    {
        Task StartRunInstanceAsync(RunInstance runInstance, System.Threading.CancellationToken token);

        Task StopRunInstanceAsync(System.Threading.CancellationToken token);

        Task ServerException(int errorCode, string errorMessage, System.Threading.CancellationToken token);

        Task PingAsync(System.Threading.CancellationToken token);
    }
}
