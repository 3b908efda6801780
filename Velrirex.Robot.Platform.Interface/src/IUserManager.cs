/*
 * Declares the contract for the current user's identity, administrator checks, user-name lookups
 * and user path resolution. Methods taking a sid resolve paths for a given user, while the
 * GetCurrentUser variants resolve them for the current user without one.
 */
using Velrirex.Robot.Platform.Interface.Models;

namespace Velrirex.Robot.Platform.Interface;

public interface IUserManager
{
    UserSystemIdentityModel GetCurrent();

    bool IsAdministrator();

    string CutMachineName(string userName);

    string GetCurrentUserSoftwareLicenseAgreementFilePath();

    string GetCurrentUserName();

    string GetUserNameByUid(string uid);

    string GetRobotDataPath(string sid);

    string GetCurrentUserRobotDataPath();

    string GetUserProfileFolder(string sid);

    string GetUserConfigFilePath(string sid);

    string GetUserActivateConfigPath(string sid);

    string GetUserConfigPathByHomePath(string path);

    /// <summary>
    /// Takes the same base folder, package name and version arguments as GetCurrentUserJobLogPath,
    /// plus an explicit sid to pick the user.
    /// </summary>
    string GetUserProfileJobLogPath(string sid, string baseFolderName, string packageName, string version);

    string GetCurrentUserJobLogPath(string baseFolderName, string packageName, string version);

    string GetUserDgsStoragePath(string sid);

    string GetTempJobPath(string sid);

    string GetRobotUploaderPath(string sid);

    string GetCurrentUserProcessLockFilePath();
}
