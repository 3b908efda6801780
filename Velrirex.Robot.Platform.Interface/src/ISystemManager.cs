using System;
using System.Collections.Generic;
using Velrirex.Robot.Common.Enums;
using Velrirex.Robot.Platform.Interface.Models;

namespace Velrirex.Robot.Platform.Interface;

public interface ISystemManager
{
    /// <summary>
    ///     get all local profile path of users on machine
    /// </summary>
    /// <returns>
    ///     list user profiles path
    /// </returns>
    List<UserProfileModel> GetAllProfilePath();

    /// <summary>
    ///     get the executor instance path working directory in debug mode
    /// </summary>
    /// <returns>
    ///     get the executor instance path working directory in debug mode
    /// </returns>
    string GetExecutorDebugPath();

    /// <summary>
    ///     check if the executor instance is running with service account
    /// </summary>
    /// <returns>
    ///     Result flag
    /// </returns>
    bool IsSystemAccount();

    /// <summary>
    ///     get the global appdata path of robot application
    /// </summary>
    /// <returns>
    ///     return path
    /// </returns>
    string GetGlobalRobotDataPath();

    /// <summary>
    ///     get the global user config file path
    /// </summary>
    /// <returns>
    ///     return path
    /// </returns>
    string GetGlobalUserConfigFilePath();

    /// <summary>
    ///     get the global user activate config file path
    /// </summary>
    /// <returns>
    ///     return path
    /// </returns>
    string GetGlobalUserActivateConfigPath();

    /// <summary>
    ///     get the global dgs file path of robot application when run on machine
    /// </summary>
    /// <returns>
    ///     return path
    /// </returns>
    string GetGlobalDgsStoragePath();

    /// <summary>
    /// The run-on-startup members come in pairs, one per user keyed by sid and one machine-wide.
    /// </summary>
    void RemoveMonitorRunOnStartup(string sid);
    void RemoveMonitorRunOnStartupOnMachine();
    bool IsMonitorRunOnStartupOnMachine();
    bool IsMonitorRunOnStartup(string sid);
    /// <summary>
    /// With ignoreIfNotSet true, an existing startup setting may be left as it is.
    /// </summary>
    void SetMonitorRunOnStartup(string sid, bool ignoreIfNotSet = false);
    /// <summary>
    /// Machine-wide form of SetMonitorRunOnStartup, with the same ignoreIfNotSet flag.
    /// </summary>
    void SetRunOnStartupOnLocalMachine(bool ignoreIfNotSet = false);
    /// <summary>
    /// The pipe host depends on the service run mode, so callers pass the mode they run under.
    /// </summary>
    string DetermineNamedPipeHost(ServiceRunMode serviceRunMode);
    /// <summary>
    /// Returns a DateTime point in time, not an uptime length.
    /// </summary>
    DateTime GetSystemStartTime();
    /// <summary>
    /// Total memory comes back as a decimal, so callers should not assume whole units.
    /// </summary>
    decimal GetTotalMemory();
}
