/*
 * Adds an awaitable Start on top of the Init inherited from IService.
 */
using System.Threading.Tasks;

namespace Velrirex.Robot.Service.Abstractions.Worker
{
    public interface IAsyncStartService : IService
    {
        Task Start();
    }
}
