/*
 * Connection-addressed form of the monitor push calls. Each method takes the target connection id
 * first and then the payload, so one server-side object can address more than one monitor. The
 * server connection adapter inherits this interface. Beyond the single-monitor set it adds Notice
 * and NoticeJobRecordUpdated, whose names and payloads match OnNoticeReceivedEvent and
 * OnJobRecordUpdateReceivedEvent on the monitor side.
 */
using BraleVex.CommonLib;
using BraleVex.DataContract;
using BraleVex.DataContract.Robot;
using BraleVex.DataContract.Robot.Enums;
using System.Collections.Generic;

namespace Velrirex.Robot.Platform.IPCMigration.Adapter.Robot
{
    public interface IMonitorApisWithConnectionId
    {
        #region Push
        void SetRobotConnectionStatus(string connectionId, RobotConnectionStatus connectionStatus);

        void SetUsers(string connectionId, List<UserDto> users);

        void SetRobotBindConfig(string connectionId, RobotBindConfigDto bindConfig);


        void NoticeActivateFinish(string connectionId);

        void SetActivateType(string connectionId, ActivateTypes activateType);

        void SetRobotName(string connectionId, string name);

        void SendPackageVersionLatestJobRecords(string connectionId, List<JobRecordDto> records);

        void ReportJobStatus(string connectionId, ReportJobStatusDto dto);

        void SetRobotConfiguration(string connectionId, RobotConfigurationDto conf);

        void SetRobotVersion(string connectionId, string version);
        void SendMachineCode(string connectionId, string machineCode);

        void UpgradeNotify(string connectionId, string newVersionDownloadUrl);

        void SendUpgradeResult(string connectionId, UpgradeDto dto);


        /// <summary>
        /// The string parameter is named errorMessageKey here but errorMessage in the
        /// single-monitor interface; both are plain strings.
        /// </summary>
        void HandleError(string connectionId, string errorMessageKey);

        void HandleErrorCode(string connectionId, ErrorCodes errorCode);

        void SetLicenseInfo(string connectionId, LicenseInfoDto license);

        void SetRobotType(string connectionId, RobotType type);

        void SendJobLog(string connectionId, LogObject log);

        void SendActivateInfo(string connectionId, ActivateInfoDto dto);

        /// <summary>
        /// Obsolete like its single-monitor twin, so calls compile with a warning; the non-obsolete
        /// scheduler push in this interface is ProxySetNextRunTaskScheduler, which takes a
        /// GlobalTaskSchedulerDto.
        /// </summary>
        [System.Obsolete]
        void SetNextRunTaskScheduler(string connectionId, TaskSchedulerDto dto);

        void Notice(string connectionId, NoticeObject noticeObject);

        void NoticeJobRecordUpdated(string connectionId);

        void SendLocalPackagesRefreshKey(string connectionId, string req);

        void SendConsolePackagesRefreshKey(string connectionId, string req);

        void ProxySendConsoleUser(string connectionId, ProxyConsoleUserDto req);

        void ProxySendLastConsoleUser(string connectionId, ProxyConsoleUserDto req);

        void ProxySetNextRunTaskScheduler(string connectionId, GlobalTaskSchedulerDto req);

        void ProxyNoticeJobPause(string connectionId, ProxyNoticeJobPauseRequest req);

        void ProxyNoticeJobResume(string connectionId, ProxyNoticeJobPauseResume req);
        #endregion
    }
}
