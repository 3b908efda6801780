/*
 * Push calls a service side makes toward one monitor. They cover connection state, users, bind and
 * robot configuration, activation, licensing, versions and upgrades, packages, job records and
 * logs, errors, and proxied console-user, scheduler and job pause or resume notices. Every call
 * returns void, so nothing flows back through this interface. Most calls recur with a leading
 * connection id in the id-keyed variant, and most match an On...Event of the monitor callback
 * interface by name and payload type.
 */
using BraleVex.CommonLib;
using BraleVex.DataContract;
using BraleVex.DataContract.Robot;
using BraleVex.DataContract.Robot.Enums;
using System.Collections.Generic;

namespace Velrirex.Robot.Platform.IPCMigration.Adapter.Robot
{
    public interface IMonitorApis
    {
        #region Push
        void SetRobotConnectionStatus(RobotConnectionStatus connectionStatus);

        void SetUsers(List<UserDto> users);

        void SetRobotBindConfig(RobotBindConfigDto bindConfig);


        void NoticeActivateFinish();

        void SetActivateType(ActivateTypes activateType);

        void SetRobotName(string name);

        void SendPackageVersionLatestJobRecords(List<JobRecordDto> records);

        void ReportJobStatus(ReportJobStatusDto dto);

        void SetRobotConfiguration(RobotConfigurationDto conf);
        void SetRobotVersion(string version);

        void SendMachineCode(string machineCode);

        void UpgradeNotify(string newVersionDownloadUrl);

        /// <summary>
        /// Marked obsolete without the error flag, so callers still compile but get a warning; the
        /// same holds for SetNextRunTaskScheduler below.
        /// </summary>
        [System.Obsolete]
        void SendCheckVersionResult(CheckVersionDto dto);

        void SendUpgradeResult(UpgradeDto dto);


        void HandleError(string errorMessage);

        void HandleErrorCode(ErrorCodes errorCode);

        void SendPackages(List<WorkflowPackageDto> packages);

        void SendPackageVersions(List<WorkflowPackageVersionDto> versions);

        void SetLicenseInfo(LicenseInfoDto license);

        void SetRobotType(RobotType type);

        void SendJobLog(LogObject log);

        void SendActivateInfo(ActivateInfoDto dto);

        [System.Obsolete]
        void SetNextRunTaskScheduler(TaskSchedulerDto req);

        void SendLocalPackagesRefreshKey(string req);

        void SendConsolePackagesRefreshKey(string req);

        void ProxySendConsoleUser(ProxyConsoleUserDto req);

        void ProxySendLastConsoleUser(ProxyConsoleUserDto req);

        void ProxySetNextRunTaskScheduler(GlobalTaskSchedulerDto req);

        void ProxyNoticeJobPause(ProxyNoticeJobPauseRequest req);

        void ProxyNoticeJobResume(ProxyNoticeJobPauseResume req);

        #endregion
    }
}
