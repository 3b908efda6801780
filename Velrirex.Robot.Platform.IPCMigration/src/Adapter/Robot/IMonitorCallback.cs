/*
 * Events mirroring the service's monitor push calls. Each payload type equals the parameter of the
 * same-named push minus the connection id, so a subscriber never learns which connection delivered
 * it. Both the client connection adapter and the monitor proxy inherit this set, so handlers can
 * be attached at either level.
 */
using BraleVex.CommonLib;
using BraleVex.DataContract;
using BraleVex.DataContract.Robot;
using BraleVex.DataContract.Robot.Enums;
using System;
using System.Collections.Generic;

namespace Velrirex.Robot.Platform.IPCMigration.Adapter.Robot
{
    public interface IMonitorCallback
    {

        #region PushMonitor
        /// <summary>
        /// 连接状态改变
        /// </summary>
        event Action<RobotConnectionStatus> OnSetRobotConnectionStatusEvent;

        event Action<List<UserDto>> OnSetUsersEvent;

        event Action<RobotBindConfigDto> OnSetRobotBindConfigEvent;

        /// <summary>
        /// Parameterless Action events such as this one and OnJobRecordUpdateReceivedEvent carry no
        /// data, so handlers can only react to the signal itself.
        /// </summary>
        event Action OnNoticeActivateFinishEvent;

        event Action<ActivateTypes> OnSetActivateTypeEvent;

        event Action<string> OnSetRobotNameEvent;

        event Action<List<JobRecordDto>> OnSendPackageVersionLatestJobRecordsEvent;

        event Action<ReportJobStatusDto> OnReportJobStatusEvent;

        event Action<RobotConfigurationDto> OnSetRobotConfigurationEvent;

        event Action<string> OnSetRobotVersionEvent;

        event Action<string> OnSendMachineCodeEvent;

        event Action<string> OnUpgradeNotifyEvent;

        event Action<UpgradeDto> OnSendUpgradeResultEvent;

        event Action<string> OnHandleErrorEvent;

        event Action<ErrorCodes> OnHandleErrorCodeEvent;

        event Action<LicenseInfoDto> OnSetLicenseInfoEvent;

        event Action<RobotType> OnSetRobotTypeEvent;

        event Action<LogObject> OnSendJobLogEvent;

        event Action<ActivateInfoDto> OnSendActivateInfoEvent;

        event Action<NoticeObject> OnNoticeReceivedEvent;

        event Action OnJobRecordUpdateReceivedEvent;

        event Action<string> OnSendLocalPackagesRefreshKeyEvent;

        event Action<string> OnSendConsolePackagesRefreshKeyEvent;

        event Action<ProxyConsoleUserDto> OnProxySendConsoleUserEvent;

        event Action<ProxyConsoleUserDto> OnProxySendLastConsoleUserEvent;

        event Action<GlobalTaskSchedulerDto> OnProxySetNextRunTaskSchedulerEvent;

        event Action<ProxyNoticeJobPauseRequest> OnProxyNoticeJobPauseEvent;

        event Action<ProxyNoticeJobPauseResume> OnProxyNoticeJobResumeEvent;

        /// <summary>
        /// Obsolete, so subscribing gives a compile warning; OnProxySetNextRunTaskSchedulerEvent
        /// carries the GlobalTaskSchedulerDto scheduler update instead.
        /// </summary>
        [System.Obsolete]
        event Action<TaskSchedulerDto> OnSetNextRunTaskSchedulerEvent;
        #endregion
    }
}
