using Velrirex.Robot.Service.Abstractions.Entity;
using Velrirex.Robot.Service.Abstractions.Model;

namespace Velrirex.Robot.Service.BL;

/// <summary>
/// A job the service runs. Only what BaseInternalJob leaves abstract is given here; the job service
/// fills in its logging.
/// </summary>
public class InternalJob : BaseInternalJob
{
    public override string PackageLogFolder { get; set; }

    public override string DbLogPath { get; }

    public override Argument ClearSensitiveData(Argument argument) => argument;

    public override void ReleaseLogger()
    {
    }
}
