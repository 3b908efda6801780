/*
 * Base for per-user services. It keeps the service center, sid, user context and config, and a
 * null config becomes a new ServiceConfig. Initialize guards the subclass's Init with a run-once
 * flag.
 */
using System.Threading.Tasks;

namespace Velrirex.Robot.Service.Abstractions.Worker
{
    public abstract class ServiceBase : IService
    {
        private readonly object _initLock = new object();

        protected ServiceBase(IServiceCenter serviceCenter, string sid, UserContext userContext, ServiceConfig config) 
        {
            UserContext = userContext;
            ServiceCenter = serviceCenter;
            Sid = sid;
            Config = config ?? new ServiceConfig();
        }

        public abstract Task Init();

        protected UserContext UserContext { get; }
        protected IServiceCenter ServiceCenter { get; }
        protected string Sid { get; }
        protected ServiceConfig Config { get; }
     
        protected bool IsInited { get; private set; }


        public Task Initialize()
        {            
            if (IsInited)
            {
                return Task.CompletedTask;
            }

            // The flag is set under the lock before Init runs, so a concurrent caller gets a
            // completed task at once without waiting for Init.
            lock (_initLock)
            {
                if (IsInited)
                {
                    return Task.CompletedTask;
                }

                IsInited = true;
            }

            try
            {
                return Init();
            }
            catch 
            {
                // Only a synchronous throw reaches here. Clearing the flag lets a later call
                // retry, while a faulted returned task leaves the flag set.
                IsInited = false;
                throw;
            }
        }
    }
}
