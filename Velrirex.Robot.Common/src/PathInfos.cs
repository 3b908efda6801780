/*
 * Builds the file-system locations the robot uses. These are relative segments under a user
 * profile, per-user AppData\Local paths, the machine-wide common data folder and the executable's
 * own folder. Public getters and methods combine the private relative fields in the Relative Path
 * region with environment folders at the moment they are called, so the results follow the current
 * user and machine. Callers that have another user's profile path pass it to GetJobLogPath,
 * GetDataPathByProfilePath or GetDbPathByProfilePath instead of relying on the current user.
 * SafeOpenPath hands a path to the shell and discards any failure.
 */
using Velrirex.Robot.Common.Enums;
using System;
using System.IO;

namespace Velrirex.Robot.Common
{
    /// <summary>
    /// 路径资源信息
    /// </summary>
    /// <remarks>若文件名称何其相关路径发生变化，使用前请先修改此处的枚举定义</remarks>
    public static class PathInfos
    {
        /// <summary>
        /// License验证过期文件名
        /// </summary>
        public const string SoftwareLicenseAgreementFileName = "softwareLicenseAgreement.robot";

        /// <summary>
        /// 当前机器下用户文件夹下的Encoo目录定义
        /// </summary>
        public const string RelativeUserVelrirexPath = "Velrirex";

        /// <summary>
        /// 当前机器下用户文件夹下Local目录下的JobLog目录定义
        /// </summary>
        public const string RelativeJobLogPath = "JobLogs";

        /// <summary>
        /// 当前机器下用户Local目录下Encoo目录下的Encoo Robot目录定义
        /// </summary>
        public static string RelativeUserRobotPath => Path.Combine(RelativeUserVelrirexPath, "Velrirex Robot");

        /// <summary>
        /// Robot服务侧文件路径
        /// </summary>
        /// <remarks>服务当前可能安装如任何路径，此路径标记为服务的安装目录相对路径</remarks>
        public static readonly string RelativeServicePath = "." + Path.DirectorySeparatorChar + "Velrirex.Robot.Service.exe";

        /// <summary>
        /// Dgs存储目录（登陆状态）
        /// </summary>
        public static readonly string RelativeDgsStoragePath = ".storage" + Path.DirectorySeparatorChar + "dgs";

        /// <summary>
        /// 激活信息文件存储路径
        /// </summary>
        public static readonly string RelativeLicenseFilePath = "Velrirex" + Path.DirectorySeparatorChar + "Data";

        /// <summary>
        /// Bare file names. The parentheses do not change the value.
        /// </summary>
        public const string RelativeConfigFileName = ("config.json");

        public const string RelativeRdpSessionConfigFileName = ("RdpSessionMaster.json");

        /// <summary>
        /// Monitor进程锁资源文件名
        /// </summary>
        /// <remarks>.lock文件的绝对路径需回特定目录中确定</remarks>
        public const string UserProcessLockFile = "robot.lock";

        #region Absolute Path
        /// <summary>
        /// 当前文件执行目录
        /// </summary>
        public static string CurrentPath { get { return AppDomain.CurrentDomain.BaseDirectory; } }

        /// <summary>
        /// 机器级别公共数据存储目录
        /// </summary>
        public static string CommonDataPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), $"Velrirex{Path.DirectorySeparatorChar}Velrirex Robot");
        
        /// <summary>
        /// 当前机器 C:\Users\{user}\AppData\Local\Velrirex\Velrirex Robot\.temp\download
        /// </summary>
        public static string TempDownloadPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), _relativeUserRobotPath, ".temp", "download");

        /// <summary>
        /// 机器级别公共数据存储目录下的credential目录
        /// </summary>
        public static string V1CredentialPath => Path.Combine(CommonDataPath, "credential");

        /// <summary>
        /// Only the executable file name, which resolves against whatever folder the caller
        /// combines it with.
        /// </summary>
        public static string ExecutorRelatedPath => Consts.ExecutorExecutionFileName;

        public static string AgentRelatedPath => Consts.AgentExecutionFileName;

        /// <summary>
        /// Monitor 已安装的执行路径
        /// </summary>
        public static string MonitorInstalledPath
        {
            get
            {
                // Looks only in the executable's base directory. A missing Robot.exe gives null
                // instead of a path, so callers have to check for null.
                var p = Path.Combine(CurrentPath, Consts.MonitorExecutionFileName);
                return !File.Exists(p) ? null : p;
            }
        }

        /// <summary>
        /// Uses the profile of the user running this process. For example, base "local", package
        /// "Pkg" and version "1.0.0" give &lt;profile&gt;\AppData\Local\Velrirex\Velrirex
        /// Robot\JobLogs\local\Pkg\1.0.0.
        /// </summary>
        public static string GetCurrentUserJobLogPath(string baseFolderName, string packageName, string version)
        {
            var profilePath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            return GetJobLogPath(profilePath, baseFolderName, packageName, version);
        }

        private static string GetJobLogPath(string userProfilePath, string baseFolderName, string packageName, string version)
        {
            // _relativeJobLogPath already includes the Robot folder, giving
            // profile\AppData\Local\Velrirex\Velrirex Robot\JobLogs\base\package\version.
            return Path.Combine(userProfilePath, _relativeLocalAppDataPath, _relativeJobLogPath, baseFolderName, packageName, version);
        }

        /// <summary>
        /// For example, "C:\Users\a" becomes "C:\Users\a\AppData\Local\Velrirex\Velrirex Robot".
        /// </summary>
        public static string GetDataPathByProfilePath(string userProfile)
        {
            return Path.Combine(userProfile, _relativeLocalAppDataPath, _relativeUserRobotPath);
        }

        /// <summary>
        /// Adds a "data" folder under the data path, which matches Consts.DbFolder by value only.
        /// </summary>
        public static string GetDbPathByProfilePath(string userProfile)
        {
            return Path.Combine(GetDataPathByProfilePath(userProfile), "data");
        }

        #endregion
        #region Monitor Path
        /// <summary>
        /// Per-user temporary folders under &lt;profile&gt;\AppData\Local, read again on every
        /// access.
        /// </summary>
        public class Monitor
        {
            /// <summary>
            /// 当前用户文件
            /// </summary>
            static string LocalAppData { get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), _relativeLocalAppDataPath); } }
            /// <summary>
            /// 当前机器 AppData\Local\Velrirex\Velrirex Robot\.temp\download\dgs
            /// </summary>
            public static string TempDgsDownloadPath => Path.Combine(LocalAppData, PathInfos._relativeTempDgsDownloadPath);

            /// <summary>
            /// 当前机器 AppData\Local\Velrirex\Velrirex Robot\.temp\dgs
            /// </summary>
            public static string TempDgsPath => Path.Combine(LocalAppData, PathInfos._relativeTempDgsPath);
        }
        #endregion

        #region Relative Path

        /// <summary>
        /// 由于user存在local目录，此处用于计算文件夹相对路径
        /// </summary>
        private const string _relativeLocalAppDataPath = @"AppData\Local";
        /// <summary>
        /// The order of static initializers matters here: the job-log field below reads this one,
        /// and initializers run in textual order. Moving this field below its reader would leave a
        /// null in that path.
        /// </summary>
        private static readonly string _relativeUserRobotPath = $"Velrirex{Path.DirectorySeparatorChar}Velrirex Robot";
        private static readonly string _relativeJobLogPath = $"{_relativeUserRobotPath}{Path.DirectorySeparatorChar}JobLogs";
       
        /// <summary>
        /// Computed on each access, so these depend on no initialization order.
        /// </summary>
        private static string _relativeTempDgsDownloadPath =>  Path.Combine(_relativeUserRobotPath, ".temp", "download", "dgs");
        private static string _relativeTempDgsPath => Path.Combine(_relativeUserRobotPath, ".temp", "dgs");

        #endregion

        /// <summary>
        /// Safe's open the path
        /// </summary>
        public static void SafeOpenPath(string path)
        {
            // Any exception is swallowed, so the caller gets no sign that the path failed to open.
            try
            {
                System.Diagnostics.Process.Start(path);
            }
            catch
            {

            }
        }
    }
}
