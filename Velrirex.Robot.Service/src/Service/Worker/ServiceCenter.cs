/*
 * Builds one Autofac container per user at construction, registering this center, the user
 * context, the config and a fixed set of services as single instances. Each service property
 * resolves on access, passing the sid as a string parameter, and gives null for a type that is not
 * registered. Start then initialises the services one by one, starts the asynchronous ones without
 * awaiting them, and registers three daily internal jobs with the scheduler.
 */
using Autofac;
using SharedResources;
using Velrirex.Robot.Service.Abstractions.Service.Scheduler;
using Velrirex.Robot.Service.Abstractions.Worker;
using Velrirex.Robot.Service.Abstractions.Worker.Job;
using Velrirex.Robot.Service.Worker.ScheduleJob;
using Velrirex.Robot.Service.Worker.Service.Activate;
using Velrirex.Robot.Service.Worker.Service.Config;

namespace Velrirex.Robot.Service.Worker
{
    /// <summary>
    /// One user's services, built by an Autofac container. Each service is constructed with the
    /// center, the user's sid and context, the container and the service config; a service that is
    /// not registered reads as null.
    /// </summary>
    public class ServiceCenter : IServiceCenter
    {
        private static readonly VelrirexLogger _logger = VelrirexLogger.GetLogger<ServiceCenter>();
        /// <summary>
        /// Assigned only when Build returns; the IContainer registration reads this field lazily,
        /// so resolutions after construction get the built container.
        /// </summary>
        private readonly IContainer _container;
        private readonly string _sid;
        private readonly UserContext _userContext;

        public ServiceCenter(string sid, UserContext userContext, ServiceConfig config)
        {
            _sid = sid;
            _userContext = userContext;
            var builder = new ContainerBuilder();
            builder.RegisterInstance(this).As<IServiceCenter>();
            builder.RegisterInstance(userContext);
            // A null config is replaced by a default one, so services never receive null here.
            builder.RegisterInstance(config ?? new ServiceConfig());
            // The lambda runs at resolve time, when the field is already set; ExternallyOwned
            // stops the container from disposing itself when it is disposed.
            builder.Register(c => _container).As<IContainer>().ExternallyOwned();
            builder.RegisterType<ConfigService>().As<IConfigService>().SingleInstance();
            builder.RegisterType<Service.LocalPackages.LocalPackageService>().As<ILocalPackageService>().SingleInstance();
            builder.RegisterType<LicenseService>().As<ILicenseService>().SingleInstance();
            builder.RegisterType<ActivateService>().As<IActivateService>().SingleInstance();
            builder.RegisterType<Service.Scheduler.SchedulerService>().As<ISchedulerService>().SingleInstance();
            builder.RegisterType<Service.Scheduler.ShortcutService>().As<IShortcutService>().SingleInstance();
            builder.RegisterType<Service.Console.ConsoleCommunicationService>().As<IConsoleCommunicationService>().SingleInstance();
            builder.RegisterType<Service.Job.Records.JobRecordService>().As<IJobRecordService>().SingleInstance();
            builder.RegisterType<Service.Job.JobService>().As<IJobService>().SingleInstance();
            _container = builder.Build();
        }

        /// <summary>
        /// The TypedParameter fills any constructor parameter of type string, such as
        /// ShortcutService's sid; because every service is single-instance, it only matters on the
        /// first resolve. ResolveOptional returns null instead of throwing for an unregistered
        /// type.
        /// </summary>
        private T Resolve<T>() where T : class => _container.ResolveOptional<T>(new TypedParameter(typeof(string), _sid));

        public IActivateService ActivateService => Resolve<IActivateService>();
        public IConfigService ConfigService => Resolve<IConfigService>();
        public ILicenseService LicenseService => Resolve<ILicenseService>();
        public IConsoleCommunicationService ConsoleCommunicationService => Resolve<IConsoleCommunicationService>();
        public IJobService JobService => Resolve<IJobService>();
        public IJobRecordService JobRecordService => Resolve<IJobRecordService>();
        public ILocalPackageService LocalPackageService => Resolve<ILocalPackageService>();
        public ISchedulerService SchedulerService => Resolve<ISchedulerService>();
        public IShortcutService ShortcutService => Resolve<IShortcutService>();

        /// <summary>
        /// Initialises every registered service in turn, then starts those with an async start
        /// without waiting for them, and registers the daily internal jobs from now on.
        /// </summary>
        public void Start()
        {
            // Building the array resolves, and so constructs, every service; the Init calls then
            // follow this order, with ConfigService first, which ShortcutService's constructor
            // already reads.
            IService[] services = { ConfigService, LicenseService, ActivateService, JobRecordService, JobService, LocalPackageService, SchedulerService, ShortcutService, ConsoleCommunicationService };
            foreach (var service in services.Where(p => p != null))
            {
                // Wait blocks until each Init ends; a failed Init surfaces as an
                // AggregateException that leaves Start, so the later services and the daily jobs
                // are not set up.
                service.Init().Wait();
            }
            foreach (var service in services.OfType<IAsyncStartService>())
            {
                // The start task is not awaited; a failure is only logged, and the service stays
                // in use.
                service.Start().ContinueWith(t => _logger.Error(t.Exception, "service start error"), TaskContinuationOptions.OnlyOnFaulted);
            }
            // Without a scheduler service no internal job is registered. Each lambda builds a new
            // job object per run, named after its class, with the first run at the current time.
            SchedulerService?.AddDailyInternalTask(nameof(ClearJobRecordJob), c => new ClearJobRecordJob(nameof(ClearJobRecordJob), c).Execute(), DateTimeOffset.Now);
            SchedulerService?.AddDailyInternalTask(nameof(ClearLogVideoJob), c => new ClearLogVideoJob(_userContext, nameof(ClearLogVideoJob), c, _sid).Execute(), DateTimeOffset.Now);
            SchedulerService?.AddDailyInternalTask(nameof(JobDbLogCleaner), c => new JobDbLogCleaner(_userContext, nameof(JobDbLogCleaner), c, _sid).Execute(), DateTimeOffset.Now);
        }
    }
}
