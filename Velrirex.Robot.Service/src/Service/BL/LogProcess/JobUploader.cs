using Velrirex.Robot.Platform.Factory;

namespace Velrirex.Robot.Service.BL.LogProcess;

/// <summary>
/// Where the per-run log databases wait to be uploaded.
/// </summary>
public static class JobUploader
{
    /// <summary>
    /// The user's uploader folder, one sub-folder per run holding its log.dat.
    /// </summary>
    public static string GetDbLogFolder(string sid) => PlatformFactory.UserManager.GetRobotUploaderPath(sid);
}
