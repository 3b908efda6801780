using Velrirex.Robot.Service.Abstractions.Entity;
using Velrirex.Robot.Service.Abstractions.Model;
using Velrirex.Robot.Service.Abstractions.Service.Dto;

namespace Velrirex.Robot.Service.BL;

/// <summary>
/// A job the service runs, built from a run request; the job service fills in its logging.
/// </summary>
public class InternalJob : BaseInternalJob
{
    public InternalJob()
    {
    }

    /// <summary>
    /// Takes the run options of the request; what it runs is set by the caller.
    /// </summary>
    public InternalJob(BaseRunJobRequest req)
    {
        Arguments = req.Arguments;
        EnableRecord = req.EnableRecordVideo;
        VideoRecordType = req.VideoRecordType;
        RunAsAdmin = req.RunAsAdmin;
        Timeout = req.Timeout;
        IsNeedScreenshot = req.IsNeedScreenshot;
        TriggeredType = req.TriggeredBy;
        TriggeredWindowsUserName = req.WindowsUserName;
        RunInLocalRdpSession = req.RunInLocalRdpSession;
        LocalRdpSessionId = req.LocalRdpSessionId;
        TargetSessionId = req.TargetSessionId;
    }

    public override string PackageLogFolder { get; set; }

    public override string DbLogPath { get; }

    public override Argument ClearSensitiveData(Argument argument) => argument;

    public override void ReleaseLogger()
    {
    }
}
