/*
 * Describes activation and concurrency quota. Activate takes a request model and Reset clears it.
 * IsActivated, Sku and ActivateType expose state. The quota acquire and release calls are
 * asynchronous and cancellable.
 */
using System.Threading;
using System.Threading.Tasks;
using Velrirex.Robot.Common;
using Velrirex.Robot.Common.Enums;
using Velrirex.Robot.Service.Abstractions.Model;

namespace Velrirex.Robot.Service.Abstractions.Worker
{
    public interface IActivateService : IService
    {
        Sku? Sku { get; }
        void Activate(ActivateRequestModel model);
        void Reset();
        bool IsActivated { get; }
        ActivateModel GetActivateConfig();
        ActivateType? ActivateType { get; }
        /// <summary>
        /// 占用并发额度
        /// </summary>
        /// <returns></returns>
        Task<bool> AcquireQuota(CancellationToken token);
        Task ReleaseQuota(CancellationToken token);
    }
}
