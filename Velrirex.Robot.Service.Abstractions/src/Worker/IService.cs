/*
 * Base contract that gives each service an awaitable Init.
 */
using System.Threading.Tasks;

namespace Velrirex.Robot.Service.Abstractions.Worker
{
    public interface IService
    {
        Task Init();
    }
}
