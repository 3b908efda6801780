/*
 * Base for scheduled worker jobs: it requires a non-null job key and service center at
 * construction, exposes both to subclasses, and leaves the work itself to each subclass's Execute.
 */
using System;
using Velrirex.Robot.Service.Abstractions.Worker;

namespace Velrirex.Robot.Service.Worker.ScheduleJob;

public abstract class WorkerJobBase
{
    protected readonly IServiceCenter ServiceCenter;
    public readonly string JobKeyId;
    protected WorkerJobBase(string jobKeyId, IServiceCenter serviceCenter)
    {
        this.ServiceCenter = serviceCenter ?? throw new ArgumentNullException(nameof(serviceCenter));
        JobKeyId = jobKeyId ?? throw new ArgumentNullException(nameof(JobKeyId));
    }
    public abstract void Execute();
}
