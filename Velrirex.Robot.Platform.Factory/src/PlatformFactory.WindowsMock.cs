/*
 * Implements the system, user and session manager interfaces with fixed values: one user with uid
 * 1000 and name root whose home is C:\test, data paths under that folder, and constant session,
 * memory and start-time figures. Path methods build on each other, so the temp job path derives
 * from the activate-config path, and the config file and uploader paths derive from the robot data
 * path. No state is kept and no call order is required.
 */
using Velrirex.Robot.Common.Enums;
using Velrirex.Robot.Platform.Interface;
using Velrirex.Robot.Platform.Interface.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Principal;

namespace Velrirex.Robot.Platform.Factory
{
    class OsMockSystemManager : ISystemManager
    {
        /// <summary>
        /// Yields one entry whose uid, name and home path match what OsMockUserManager reports for
        /// the current user and profile folder.
        /// </summary>
        public List<UserProfileModel> GetAllProfilePath()
        {
            return new List<UserProfileModel>() { new UserProfileModel { Uid = "1000", UserName = "root", HomePath = @"C:\test" } };
        }

        public string GetExecutorDebugPath()
        {
            return "";
        }

        public string GetGlobalDgsStoragePath()
        {
            throw new NotImplementedException();
        }

        public string GetGlobalRobotDataPath()
        {
            throw new NotImplementedException();
        }

        public string GetGlobalUserActivateConfigPath()
        {
            throw new NotImplementedException();
        }

        public string GetGlobalUserConfigFilePath()
        {
            throw new NotImplementedException();
        }

        public bool IsMonitorRunOnStartup(string sid)
        {
            throw new NotImplementedException();
        }

        public bool IsMonitorRunOnStartupOnMachine()
        {
            throw new NotImplementedException();
        }

        public bool IsSystemAccount()
        {
            return false;
        }

        public void RemoveMonitorRunOnStartup(string sid)
        {
            throw new NotImplementedException();
        }

        public void RemoveMonitorRunOnStartupOnMachine()
        {
            throw new NotImplementedException();
        }

        public void SetMonitorRunOnStartup(string sid, bool ignoreIfNotSet = false)
        {
            throw new NotImplementedException();
        }

        public void SetRunOnStartupOnLocalMachine(bool ignoreIfNotSet = false)
        {
            throw new NotImplementedException();
        }
        public string DetermineNamedPipeHost(ServiceRunMode serviceRunMode)
        {
            if (serviceRunMode == ServiceRunMode.Console)
            {
                return $"net.tcp://127.0.0.1:7002";
            }
            else
            {
                return $"net.tcp://127.0.0.1:7002/{WindowsIdentity.GetCurrent().User}";
            }
        }

        /// <summary>
        /// DateTime.Today is midnight of the current local date, so the reported start time moves
        /// forward at each day boundary.
        /// </summary>
        public DateTime GetSystemStartTime()
        {
            return DateTime.Today;
        }

        public decimal GetTotalMemory()
        {
            return 10m;
        }
    }

    /// <summary>
    /// Each method that takes a sid, uid or home path ignores it, so every user resolves to the
    /// same folders under C:\test.
    /// </summary>
    class OsMockUserManager : IUserManager
    {
        /// <summary>
        /// Passes the name through as is, e.g. "root" stays "root".
        /// </summary>
        public string CutMachineName(string userName)
        {
            return userName;
        }

        public UserSystemIdentityModel GetCurrent()
        {
            return new UserSystemIdentityModel { Uid = "1000", UserName = "root" };
        }

        public string GetCurrentUserName()
        {
            return "root";
        }

        public string GetCurrentUserSoftwareLicenseAgreementFilePath()
        {
            return Path.Combine(@"C:\test" ,"softwareLicenseAgreement.robot");
        }

        /// <summary>
        /// Path.Combine with a single argument returns it, so this is the literal
        /// C:\test\robotdata; GetUserConfigFilePath and GetRobotUploaderPath build on it.
        /// </summary>
        public string GetRobotDataPath(string sid)
        {
            return Path.Combine(@"C:\test\robotdata");
        }

        /// <summary>
        /// Builds on GetUserActivateConfigPath, giving C:\test\encoodata\.temp\job.
        /// </summary>
        public string GetTempJobPath(string sid)
        {
            return Path.Combine(this.GetUserActivateConfigPath(sid), ".temp", "job");
        }

        public string GetUserActivateConfigPath(string sid)
        {
            return Path.Combine(@"C:\test\encoodata");
        }

        public string GetUserConfigFilePath(string sid)
        {
            return Path.Combine(this.GetRobotDataPath(sid), "config.json");
        }

        public string GetUserConfigPathByHomePath(string path)
        {
            return Path.Combine(@"C:\test\encoodata");
        }

        public string GetUserDgsStoragePath(string sid)
        {
            return Path.Combine(@"C:\test\robotdata\.storage\dgs");
        }

        public string GetUserNameByUid(string uid)
        {
            return "root";
        }

        public string GetUserProfileFolder(string sid)
        {
            return @"C:\test";
        }

        /// <summary>
        /// Joins the three segments under C:\test\joblog, e.g. "logs", "pkg", "1.0" gives
        /// C:\test\joblog\logs\pkg\1.0; Path.Combine throws if any segment is null.
        /// </summary>
        public string GetUserProfileJobLogPath(string sid, string baseFolderName, string packageName, string version)
        {
            return Path.Combine(@"C:\test\joblog", baseFolderName, packageName, version);
        }

        public string GetRobotUploaderPath(string sid)
        {
            return Path.Combine(this.GetRobotDataPath(sid), "uploader");
        }

        public bool IsAdministrator()
        {
            return false;
        }

        /// <summary>
        /// Uses the same layout as GetUserProfileJobLogPath, so both return the same folder for the
        /// same arguments.
        /// </summary>
        public string GetCurrentUserJobLogPath(string baseFolderName, string packageName, string version)
        {
            return Path.Combine(@"C:\test\joblog", baseFolderName, packageName, version);
        }

        public string GetCurrentUserProcessLockFilePath()
        {
            return Path.Combine(@"C:\test", "robot.lock");
        }

        /// <summary>
        /// Equals GetRobotDataPath for any sid.
        /// </summary>
        public string GetCurrentUserRobotDataPath()
        {
            return Path.Combine(@"C:\test\robotdata");
        }
    }

    class OsMockSessionManager : ISessionManager
    {
        public string GetAvailableUserFromActiveSession()
        {
            throw new NotImplementedException();
        }

        public int GetCurrentSessionId()
        {
            return 1;
        }
    }
}
