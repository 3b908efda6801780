/*
 * Groups the worker services behind one object: a Start method plus one read-only property per
 * service. Holding the center gives access to activation, config, license, console, jobs, job
 * records, local packages, scheduler and shortcuts.
 */
using Velrirex.Robot.Service.Abstractions.Service.Scheduler;
using Velrirex.Robot.Service.Abstractions.Worker.Job;

namespace Velrirex.Robot.Service.Abstractions.Worker
{
    /// <summary>
    /// 内部服务中心接口
    /// </summary>
    public interface IServiceCenter
    {
        void Start();
        IActivateService ActivateService { get; }
        IConfigService ConfigService { get; }
        ILicenseService LicenseService { get; }
        IConsoleCommunicationService ConsoleCommunicationService { get; }
        IJobService JobService { get; }
        IJobRecordService JobRecordService { get; }
        ILocalPackageService LocalPackageService { get; }
        ISchedulerService SchedulerService { get; }
        IShortcutService ShortcutService { get; }
    }
}
