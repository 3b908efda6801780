/*
 * Linux answers to IUserManager, built from the current process's uid, /etc/passwd and the home
 * directory. The uid is found once and cached. Its path starts with SessionManager's session id,
 * read as a pid, and ProcessHelper reads that process's /proc status. Every sid-taking method
 * ignores the sid and resolves paths under the current user's home, so all per-user data lives in
 * the current user's robot data folder.
 */
using System.Diagnostics;
using System.IO;
using Velrirex.Robot.Platform.Interface;
using Velrirex.Robot.Platform.Interface.Models;

namespace Velrirex.Robot.Platform.Linux;

public class UserManager : IUserManager
{
    private static readonly object _currentUserLock = new ();
    /// <summary>
    /// Cached uid; null or blank means not resolved yet, so a failed lookup is retried on the next
    /// call.
    /// </summary>
    private static string _uid = null;

    public UserSystemIdentityModel GetCurrent() => InternalGetCurrent();

    public bool IsAdministrator()
    {
        // Compares the environment's user name with "root" rather than checking uid 0.
        return "root".Equals(Environment.UserName, StringComparison.OrdinalIgnoreCase);
    }

    public string CutMachineName(string userName)
    {
        var machineName = GetMachineName();
        // Strips a "machine\" prefix: with machine "host1", "host1\alice" becomes "alice". The
        // machine name is lowercased and Replace is case-sensitive, so an uppercase prefix stays.
        return userName.Replace(machineName + @"\", string.Empty);
    }

    public string GetCurrentUserName()
    {
        return InternalGetCurrent()?.UserName;
    }

    public string GetUserNameByUid(string uid)
    {
        return InternalGetUserNameById(uid);
    }

    internal static UserSystemIdentityModel InternalGetCurrent()
    {
        var uid = GetCurrentUid();
        // A new model is built on each call; the name is lowercased, or null when /etc/passwd has
        // no match.
        return new UserSystemIdentityModel { UserName = InternalGetUserNameById(uid)?.ToLower(), Uid = uid };
    }

    internal static string GetCurrentUid()
    {
        if (!string.IsNullOrWhiteSpace(_uid))
            return _uid;

        lock (_currentUserLock)
        {
            if (!string.IsNullOrWhiteSpace(_uid))
                return _uid;

            // Reads the owner of the session leader, whose pid equals the session id, and falls
            // back to this process's own uid when that fails.
            _uid = ProcessHelper.GetUidByProcessId(SessionManager.InternalGetCurrentSessionId());
            _uid ??= ProcessHelper.GetUidByProcessId(Process.GetCurrentProcess().Id);

            return _uid;
        }
    }

    internal static string InternalGetUserNameById(string uid)
    {
        var passwdFilePath = "/etc/passwd";
        if (!File.Exists(passwdFilePath))
            return null;

        // passwd lines look like "alice:x:1000:1000:...", so the pattern "x:1000:" selects the
        // first line containing it, and its first field "alice" is returned.
        var uidPattern = "x:" + uid + ":";
        string uidLine = null;
        var lines = File.ReadAllLines(passwdFilePath);
        foreach (var line in lines)
        {
            if (line.Contains(uidPattern, StringComparison.OrdinalIgnoreCase))
            {
                uidLine = line;
                break;
            }
        }

        if (uidLine == null)
            return null;

        // Empty fields are dropped before the three-field minimum is checked.
        var parts = uidLine.Split(':', StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length < 3)
            return null;

        return parts[0];
    }

    internal static string GetMachineName()
    {
        return Environment.MachineName.ToLower();
    }

    public string GetCurrentUserSoftwareLicenseAgreementFilePath()
    {
        return Path.Combine(InternalGetCurrentUserRobotDataPath(), "softwareLicenseAgreement.robot");
    }

    public string GetCurrentUserProcessLockFilePath()
    {
        return Path.Combine(InternalGetCurrentUserRobotDataPath(), "robot.lock");
    }
    public string GetRobotDataPath(string sid)
    {
        return InternalGetRobotDataPath(sid);
    }

    public string GetCurrentUserRobotDataPath()
    {
        return InternalGetCurrentUserRobotDataPath();
    }

    public string GetUserProfileFolder(string sid)
    {
        // Returns the current user's home whatever sid is given.
        return GetCurrentUserHomePath();
    }
   
    public string GetUserConfigFilePath(string sid)
    {
        return Path.Combine(InternalGetRobotDataPath(sid), "config.json");
    }

    public string GetUserActivateConfigPath(string sid)
    {
        // The license file sits at a fixed relative path under the home folder, as in
        // GetUserConfigPathByHomePath.
        return Path.Combine(GetUserProfileFolder(sid), Common.PathInfos.RelativeLicenseFilePath);
    }

    public string GetUserConfigPathByHomePath(string path)
    {
        return Path.Combine(path, Common.PathInfos.RelativeLicenseFilePath);
    }

    public string GetUserProfileJobLogPath(string sid, string baseFolderName, string packageName, string version)
    {
        return Path.Combine(GetUserJobLogBasePath(sid), baseFolderName, packageName, version);
    }

    public string GetCurrentUserJobLogPath(string baseFolderName, string packageName, string version)
    {
        return Path.Combine(GetCurrentUserJobLogBasePath(), baseFolderName, packageName, version);
    }

    public string GetUserDgsStoragePath(string sid)
    {
        return GetDgsStoragePath(InternalGetRobotDataPath(sid));
    }

    public string GetTempJobPath(string sid)
    {
        // Temporary job files go under the home folder, not under the robot data folder.
        return Path.Combine(InternalGetUserHomePath(sid), "Velrirex", ".temp", "job");
    }

    /// <summary>
    /// uploader存储路径
    /// </summary>
    public string GetRobotUploaderPath(string sid)
    {
        return Path.Combine(InternalGetRobotDataPath(sid), "uploader");
    }

    #region internal static

    //获取用户个人数据存储目录
    internal static string InternalGetCurrentUserRobotDataPath()
    {
        return Path.Combine(GetCurrentUserHomePath(), Common.PathInfos.RelativeUserRobotPath);
    }

    static string GetCurrentUserHomePath()
    {
        return Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
    }

    internal static string InternalGetRobotDataPath(string sid)
    {
        // Ignores the sid; every user maps to the current user's robot data folder.
        return InternalGetCurrentUserRobotDataPath();

    }

    internal static string InternalGetUserHomePath(string sid)
    {
        return GetCurrentUserHomePath();
    }

    internal static string GetUserJobLogBasePath(string sid)
    {
        return Path.Combine(InternalGetRobotDataPath(sid), "JobLogs");
    }

    internal static string GetCurrentUserJobLogBasePath()
    {
        return Path.Combine(InternalGetCurrentUserRobotDataPath(), "JobLogs");
    }

    #endregion

    #region private methods
    static string GetDgsStoragePath(string robotDataPath)
    {
        if (robotDataPath == null)
            return Common.PathInfos.RelativeDgsStoragePath;

        return Path.Combine(robotDataPath, Common.PathInfos.RelativeDgsStoragePath);
    }
    #endregion
}
