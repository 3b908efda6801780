/*
 * Exposes robot-monitor operations and notifications to callers by routing everything through the
 * single IClientConnectionAdapter supplied at construction. Requests flow outward: each public
 * operation hands its connection id and request object to the adapter method of the same name and
 * returns whatever the adapter returns. No validation, caching or retry happens here.
 * Notifications flow inward: the constructor attaches a relay method to each adapter event, and
 * each relay re-raises the proxy's own event with the same payload. The adapter is the only shared
 * state, and construction subscribes to its events before asking it to connect.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BraleVex.CommonLib;
using BraleVex.DataContract;
using BraleVex.DataContract.Robot;
using BraleVex.DataContract.Robot.Enums;
using Velrirex.Robot.Platform.IPCMigration.Adapter;
using Velrirex.Robot.Platform.IPCMigration.Adapter.Robot;

namespace Velrirex.Robot.Platform.IPCMigration
{
    /// <summary>
    /// Holds no state of its own beyond the adapter. Two proxies built on the same adapter would
    /// therefore each subscribe, and both would relay every notification.
    /// </summary>
    public class RobotMonitorProxy : IRobotMonitorProxy, IServiceApis, IMonitorCallback
    {
        /// <summary>
        /// Get-only, so it can be assigned only in the constructor. Every request and every
        /// subscription made in RegisterEvents goes through this one instance, so using a different
        /// adapter requires a new proxy.
        /// </summary>
        public IClientConnectionAdapter ConnectionAdapter { get; }

        /// <summary>
        /// A null adapter fails with NullReferenceException on the first subscription in
        /// RegisterEvents, before any connection attempt is made.
        /// </summary>
        public RobotMonitorProxy(IClientConnectionAdapter connectionAdapter)
        {
            ConnectionAdapter = connectionAdapter;
            // Subscribing before Connect means adapter events raised during or after connecting
            // already reach the relay methods. Callers cannot subscribe to this proxy's events
            // until the constructor returns, though. So anything the adapter raises synchronously
            // inside Connect is relayed to no listeners and dropped.
            RegisterEvents();
            EstablishConnection();
        }

        /// <summary>
        /// Public, so a caller can ask the adapter to connect again after construction. What a
        /// repeated Connect does is left entirely to the adapter.
        /// </summary>
        public void EstablishConnection()
        {
            ConnectionAdapter.Connect();
        }

        /// <summary>
        /// Returns nothing, so the caller gets no result or status back from this call. Only an
        /// exception thrown by the adapter reaches it directly.
        /// </summary>
        public void RequestMonitorInfos(string connectionId, GetMonitorInfoRequest req)
        {
            ConnectionAdapter.RequestMonitorInfos(connectionId, req);
        }

        public void AddWindowsUser(string connectionId, UserDto user)
        {
            ConnectionAdapter.AddWindowsUser(connectionId, user);
        }

        public void DelWindowsUser(string connectionId, string userName)
        {
            ConnectionAdapter.DelWindowsUser(connectionId, userName);
        }

        /// <summary>
        /// Each call is passed straight through on its own. The proxy does not throttle, batch or
        /// merge repeated heartbeats for the same job id.
        /// </summary>
        public void ExecutingHeartbeat(string connectionId, string jobId)
        {
            ConnectionAdapter.ExecutingHeartbeat(connectionId, jobId);
        }

        public void SaveConfiguration(string connectionId, RobotConfigurationPerUserDto config)
        {
            ConnectionAdapter.SaveConfiguration(connectionId, config);
        }

        /// <summary>
        /// Synchronous wrappers like this block the caller for as long as the adapter method runs,
        /// then return the adapter's response object as is.
        /// </summary>
        public BaseResponse<List<JobRecordDto>> GetJobRecords(string connectionId, GetJobRecordsRequest req)
        {
            return ConnectionAdapter.GetJobRecords(connectionId, req);
        }

        public BaseResponse<List<WorkflowPackageDto>> GetLocalPackagesV2(string connectionId, GetLocalPackagesRequest req)
        {
            return ConnectionAdapter.GetLocalPackagesV2(connectionId, req);
        }

        /// <summary>
        /// The async wrappers await the adapter's task and return its result. Because the method is
        /// async, an exception thrown by the adapter call, even before a task exists, lands in the
        /// returned task instead of at the call site. A null task from the adapter likewise faults
        /// the returned task with NullReferenceException.
        /// </summary>
        public async Task<BaseResponse<List<WorkflowPackageDto>>> GetConsolePackages(string connectionId, GetConsolePackagesRequest req)
        {
            return await ConnectionAdapter.GetConsolePackages(connectionId, req);
        }

        public async Task<BaseResponse<List<WorkflowPackageVersionDto>>> GetConsolePackageVersions(string connectionId, GetConsolePackageVersionsRequest req)
        {
            return await ConnectionAdapter.GetConsolePackageVersions(connectionId, req);
        }

        /// <summary>
        /// Takes the same request type as GetLocalPackagesV2, so one request object can be passed
        /// to both to get a list and its count.
        /// </summary>
        public BaseResponse<int> GetLocalPackageCount(string connectionId, GetLocalPackagesRequest req)
        {
            return ConnectionAdapter.GetLocalPackageCount(connectionId, req);
        }

        public BaseResponse<string> GetLocalPackageMaxVersion(string connectionId, GetLocalPackageMaxVersionRequest req)
        {
            return ConnectionAdapter.GetLocalPackageMaxVersion(connectionId, req);
        }

        public BaseResponse ImportLocalPackage(string connectionId, ImportPackageRequest req)
        {
            return ConnectionAdapter.ImportLocalPackage(connectionId, req);
        }

        public BaseResponse DeleteLocalPackageVersion(string connectionId, DeleteLocalPackageVersionRequest req)
        {
            return ConnectionAdapter.DeleteLocalPackageVersion(connectionId, req);
        }

        public void SendTelemetryLog(string connectionId, TelemetryLogDto log)
        {
            ConnectionAdapter.SendTelemetryLog(connectionId, log);
        }

        /// <summary>
        /// Stop, pause and resume are independent pass-through calls with no job state kept or
        /// checked here. The proxy itself does not reject, for example, a resume for a job it never
        /// saw paused.
        /// </summary>
        public void StopJob(string connectionId, StopJobRequest req)
        {
            ConnectionAdapter.StopJob(connectionId, req);
        }

        public void PauseJob(string connectionId, PauseJobRequest req)
        {
            ConnectionAdapter.PauseJob(connectionId, req);
        }

        public void ResumeJob(string connectionId, ResumeJobRequest req)
        {
            ConnectionAdapter.ResumeJob(connectionId, req);
        }

        public BaseResponse ActivateV2(string connectionId, ActivateRequest req)
        {
            return ConnectionAdapter.ActivateV2(connectionId, req);
        }

        public BaseResponse BindV2(string connectionId, RobotBindConfigDto dto)
        {
            return ConnectionAdapter.BindV2(connectionId, dto);
        }

        /// <summary>
        /// Needs only the connection id. Unlike BindV2, no configuration object is sent.
        /// </summary>
        public BaseResponse UnbindV2(string connectionId)
        {
            return ConnectionAdapter.UnbindV2(connectionId);
        }

        public async Task<BaseResponse<MonitorInitDto>> MonitorInitV3(string connectionId, MonitorInitRequest req)
        {
            return await ConnectionAdapter.MonitorInitV3(connectionId, req);
        }

        public async Task<BaseResponse<RunJobDto>> RunJobV2(string connectionId, RunJobRequest req)
        {
            return await ConnectionAdapter.RunJobV2(connectionId, req);
        }

        public async Task<BaseResponse<JobStatusDto>> GetJobStatus(string connectionId, GetJobStatusRequest req)
        {
            return await ConnectionAdapter.GetJobStatus(connectionId, req);
        }

        public async Task<BaseResponse<CheckVersionDto>> CheckVersionV2(string connectionId)
        {
            return await ConnectionAdapter.CheckVersionV2(connectionId);
        }

        public async Task<BaseResponse> SaveTaskScheduler(string connectionId, SaveTaskSchedulerRequest req)
        {
            return await ConnectionAdapter.SaveTaskScheduler(connectionId, req);
        }

        public async Task<BaseResponse<List<TaskSchedulerDto>>> QueryTaskScheduler(string connectionId, QueryTaskSchedulerRequest req)
        {
            return await ConnectionAdapter.QueryTaskScheduler(connectionId, req);
        }

        public async Task<BaseResponse<ProxyBatchCancelJobsResult>> ProxyBatchCancelJobs(string connectionId, ProxyBatchCancelJobsRequest req)
        {
            return await ConnectionAdapter.ProxyBatchCancelJobs(connectionId, req);
        }

        public async Task<BaseResponse<List<GlobalTaskSchedulerDto>>> ProxyQueryGlobalTaskScheduler(string connectionId, ProxyQueryGlobalTaskSchedulerRequest req)
        {
            return await ConnectionAdapter.ProxyQueryGlobalTaskScheduler(connectionId, req);
        }

        public async Task<BaseResponse> ProxyRefreshConsoleUserInfoAsync(string connectionId, ProxyRefreshConsoleUserInfoRequest req)
        {
            return await ConnectionAdapter.ProxyRefreshConsoleUserInfoAsync(connectionId, req);
        }

        public async Task<BaseResponse> ProxyConsoleLogoutAsync(string connectionId, ProxyConsoleLogoutRequest req)
        {
            return await ConnectionAdapter.ProxyConsoleLogoutAsync(connectionId, req);
        }

        public async Task<BaseResponse<ProxyConsoleOperationDto>> ProxySendConsoleOperation(string connectionId, ProxyConsoleOperationRequest req)
        {
            return await ConnectionAdapter.ProxySendConsoleOperation(connectionId, req);
        }

        public async Task<BaseResponse<ProxyQueryConsoleDataDto>> ProxyQueryConsoleDataAsync(string connectionId, ProxyQueryConsoleDataRequest req)
        {
            return await ConnectionAdapter.ProxyQueryConsoleDataAsync(connectionId, req);
        }

        public async Task<BaseResponse> ProxyConsoleLoginAsync(string connectionId, ProxyConsoleLoginRequest req)
        {
            return await ConnectionAdapter.ProxyConsoleLoginAsync(connectionId, req);
        }

        /// <summary>
        /// The only console sign-in wrapper here that is synchronous. It blocks the caller while
        /// the adapter runs, whereas ProxyConsoleLoginAsync returns a task.
        /// </summary>
        public BaseResponse ProxyConsoleThirdLogin(string connectionId, ProxyConsoleThirdLoginRequest req)
        {
            return ConnectionAdapter.ProxyConsoleThirdLogin(connectionId, req);
        }

        public async Task<BaseResponse> DeleteTaskScheduler(string connectionId, DeleteTaskSchedulerRequest req)
        {
            return await ConnectionAdapter.DeleteTaskScheduler(connectionId, req);
        }

        public async Task<BaseResponse<TaskSchedulerDto>> GetTaskScheduler(string connectionId, GetTaskSchedulerRequest req)
        {
            return await ConnectionAdapter.GetTaskScheduler(connectionId, req);
        }

        public async Task<BaseResponse<ProxyShortcutDto>> GetShortcutAsync(string connectionId, ProxyGetShortcutRequest req)
        {
            return await ConnectionAdapter.GetShortcutAsync(connectionId, req);
        }

        public async Task<BaseResponse<RunJobDto>> ExecuteShortcutAsync(string connectionId, ProxyExecuteShortcutRequest req)
        {
            return await ConnectionAdapter.ExecuteShortcutAsync(connectionId, req);
        }

        public async Task<BaseResponse<ProxyShortcutDto>> SaveShortcutAsync(string connectionId, ProxySaveShortcutRequest req)
        {
            return await ConnectionAdapter.SaveShortcutAsync(connectionId, req);
        }

        /// <summary>
        /// Each event declared here is raised only by the relay wired to the adapter event of the
        /// same name in RegisterEvents. None is raised by the request methods above, even when a
        /// request and an event look related.
        /// </summary>
        public event Action<RobotConnectionStatus> OnSetRobotConnectionStatusEvent;
        public event Action<List<UserDto>> OnSetUsersEvent;
        public event Action<RobotBindConfigDto> OnSetRobotBindConfigEvent;
        public event Action OnNoticeActivateFinishEvent;
        public event Action<GlobalTaskSchedulerDto> OnProxySetNextRunTaskSchedulerEvent;
        public event Action<ActivateTypes> OnSetActivateTypeEvent;
        public event Action<string> OnSetRobotNameEvent;
        public event Action<List<JobRecordDto>> OnSendPackageVersionLatestJobRecordsEvent;
        public event Action<ReportJobStatusDto> OnReportJobStatusEvent;
        /// <summary>
        /// Fed by the relay named OnNoticedEventReceived, whose name differs from this event's
        /// name.
        /// </summary>
        public event Action<NoticeObject> OnNoticeReceivedEvent;
        public event Action<ProxyConsoleUserDto> OnProxySendLastConsoleUserEvent;
        public event Action OnJobRecordUpdateReceivedEvent;
        public event Action<ProxyNoticeJobPauseRequest> OnProxyNoticeJobPauseEvent;
        public event Action<RobotConfigurationDto> OnSetRobotConfigurationEvent;
        public event Action<string> OnSetRobotVersionEvent;
        public event Action<string> OnSendMachineCodeEvent;
        public event Action<string> OnUpgradeNotifyEvent;
        public event Action<UpgradeDto> OnSendUpgradeResultEvent;
        public event Action<string> OnHandleErrorEvent;
        public event Action<ErrorCodes> OnHandleErrorCodeEvent;
        public event Action<LicenseInfoDto> OnSetLicenseInfoEvent;
        public event Action<RobotType> OnSetRobotTypeEvent;
        public event Action<LogObject> OnSendJobLogEvent;
        public event Action<ActivateInfoDto> OnSendActivateInfoEvent;
        public event Action<TaskSchedulerDto> OnSetNextRunTaskSchedulerEvent;
        public event Action<string> OnSendLocalPackagesRefreshKeyEvent;
        public event Action<string> OnSendConsolePackagesRefreshKeyEvent;
        public event Action<ProxyConsoleUserDto> OnProxySendConsoleUserEvent;

        /// <summary>
        /// Carries a ProxyNoticeJobPauseResume payload. The matching pause event carries
        /// ProxyNoticeJobPauseRequest instead.
        /// </summary>
        public event Action<ProxyNoticeJobPauseResume> OnProxyNoticeJobResumeEvent;

        /// <summary>
        /// Attaches one relay to each adapter event with +=. Running this a second time would add
        /// duplicate handlers, and every notification would then be raised twice. It is called
        /// once, from the constructor, before Connect.
        /// </summary>
        private void RegisterEvents()
        {
            ConnectionAdapter.OnSetRobotConnectionStatusEvent += SetRobotConnectionStatus;
            ConnectionAdapter.OnSetUsersEvent += SetUsers;
            ConnectionAdapter.OnProxySetNextRunTaskSchedulerEvent += ProxySetNextRunTaskScheduler;
            ConnectionAdapter.OnSetRobotBindConfigEvent += SetRobotBindConfig;
            ConnectionAdapter.OnNoticeActivateFinishEvent += NoticeActivateFinish;
            ConnectionAdapter.OnSetActivateTypeEvent += SetActivateType;
            ConnectionAdapter.OnSetRobotNameEvent += SetRobotName;
            ConnectionAdapter.OnSendPackageVersionLatestJobRecordsEvent += SendPackageVersionLatestJobRecords;
            ConnectionAdapter.OnReportJobStatusEvent += ReportJobStatus;
            ConnectionAdapter.OnProxySendLastConsoleUserEvent += ProxySendLastConsoleUser;
            ConnectionAdapter.OnSetRobotConfigurationEvent += SetRobotConfiguration;
            ConnectionAdapter.OnSetRobotVersionEvent += SetRobotVersion;
            ConnectionAdapter.OnSendMachineCodeEvent += SendMachineCode;
            ConnectionAdapter.OnUpgradeNotifyEvent += UpgradeNotify;
            ConnectionAdapter.OnHandleErrorEvent += HandleError;
            ConnectionAdapter.OnSendUpgradeResultEvent += SendUpgradeResult;
            ConnectionAdapter.OnHandleErrorCodeEvent += HandleErrorCode;
            ConnectionAdapter.OnSetLicenseInfoEvent += SetLicenseInfo;
            ConnectionAdapter.OnSetRobotTypeEvent += SetRobotType;
            ConnectionAdapter.OnSendJobLogEvent += SendJobLog;
            ConnectionAdapter.OnSendActivateInfoEvent += SendActivateInfo;
            ConnectionAdapter.OnSetNextRunTaskSchedulerEvent += SetNextRunTaskScheduler;
            ConnectionAdapter.OnNoticeReceivedEvent += OnNoticedEventReceived;
            ConnectionAdapter.OnJobRecordUpdateReceivedEvent += OnJobRecordUpdatedEventReceived;
            ConnectionAdapter.OnSendLocalPackagesRefreshKeyEvent += SendLocalPackagesRefreshKey;
            ConnectionAdapter.OnSendConsolePackagesRefreshKeyEvent += SendConsolePackagesRefreshKey;
            ConnectionAdapter.OnProxySendConsoleUserEvent += ProxySendConsoleUser;
            ConnectionAdapter.OnProxyNoticeJobPauseEvent += ProxyNoticeJobPause;
            ConnectionAdapter.OnProxyNoticeJobResumeEvent += ProxyNoticeJobResume;
        }
        /// <summary>
        /// Every relay uses ?.Invoke, so with no subscribers the notification is dropped silently
        /// and is not queued for later subscribers. The delegate is read once, so a subscriber
        /// removing itself concurrently cannot cause a null dereference. Subscribers run on
        /// whatever thread the adapter raises its event on, and an exception they throw propagates
        /// back into the adapter's raising code.
        /// </summary>
        private void SendActivateInfo(ActivateInfoDto dto)
        {
            OnSendActivateInfoEvent?.Invoke(dto);
        }
        /// <summary>
        /// No copy of the list is made here, so every subscriber receives the same List instance
        /// the adapter passed in.
        /// </summary>
        private void SendPackageVersionLatestJobRecords(List<JobRecordDto> records)
        {
            OnSendPackageVersionLatestJobRecordsEvent?.Invoke(records);
        }
        private void ReportJobStatus(ReportJobStatusDto dto)
        {
            OnReportJobStatusEvent?.Invoke(dto);
        }

        private void SendJobLog(LogObject obj)
        {
            OnSendJobLogEvent?.Invoke(obj);
        }

        /// <summary>
        /// Forwarded unchanged. The proxy keeps no record of the last connection status, so a
        /// subscriber that attaches late sees nothing until the adapter raises the event again.
        /// </summary>
        private void SetRobotConnectionStatus(RobotConnectionStatus connectionStatus)
        {
            OnSetRobotConnectionStatusEvent?.Invoke(connectionStatus);
        }

        private void SetUsers(List<UserDto> users)
        {
            OnSetUsersEvent?.Invoke(users);
        }
        private void SetRobotBindConfig(RobotBindConfigDto bindConfig)
        {
            OnSetRobotBindConfigEvent?.Invoke(bindConfig);
        }
        /// <summary>
        /// Carries no payload, so a subscriber learns only that the adapter raised the event.
        /// </summary>
        private void NoticeActivateFinish()
        {
            OnNoticeActivateFinishEvent?.Invoke();
        }

        private void SetActivateType(ActivateTypes activateType)
        {
            OnSetActivateTypeEvent?.Invoke(activateType);   
        }
        private void SetRobotName(string name)
        {
            OnSetRobotNameEvent?.Invoke(name);
        }

        private void SetRobotConfiguration(RobotConfigurationDto conf)
        {
            OnSetRobotConfigurationEvent?.Invoke(conf);
        }

        private void SetRobotVersion(string version)
        {
            OnSetRobotVersionEvent?.Invoke(version);
        }

        private void SendMachineCode(string machineCode)
        {
            OnSendMachineCodeEvent?.Invoke(machineCode);
        }

        /// <summary>
        /// The string is forwarded as received, with no parsing or checking of its format in this
        /// method.
        /// </summary>
        private void UpgradeNotify(string newVersionDownloadUrl)
        {
            OnUpgradeNotifyEvent?.Invoke(newVersionDownloadUrl);
        }

        private void SendUpgradeResult(UpgradeDto dto)
        {
            OnSendUpgradeResultEvent?.Invoke(dto);
        }

        /// <summary>
        /// Passes the message key through unchanged, with no lookup or translation here. Coded
        /// errors travel separately through HandleErrorCode.
        /// </summary>
        private void HandleError(string errorMessageKey)
        {
            OnHandleErrorEvent?.Invoke(errorMessageKey);
        }
        /// <summary>
        /// A separate channel from HandleError. A subscriber wanting every error report has to
        /// listen to both events.
        /// </summary>
        private void HandleErrorCode(ErrorCodes errorCode)
        {
            OnHandleErrorCodeEvent?.Invoke(errorCode);
        }
        private void SetNextRunTaskScheduler(TaskSchedulerDto req)
        {
            OnSetNextRunTaskSchedulerEvent?.Invoke(req);
        }
        /// <summary>
        /// Relays the adapter's OnNoticeReceivedEvent. Its name does not match the event it raises,
        /// so trace notices by the event name.
        /// </summary>
        private void OnNoticedEventReceived(NoticeObject noticeObject)
        {
            OnNoticeReceivedEvent?.Invoke(noticeObject);
        }
        /// <summary>
        /// Like NoticeActivateFinish, this has no payload. Subscribers that need updated records
        /// must request them through the proxy's own calls, such as GetJobRecords.
        /// </summary>
        private void OnJobRecordUpdatedEventReceived()
        {
            OnJobRecordUpdateReceivedEvent?.Invoke();
        }

        private void SetLicenseInfo(LicenseInfoDto license)
        {
            OnSetLicenseInfoEvent?.Invoke(license);
        }

        /// <summary>
        /// The only relay declared public. Besides forwarding the adapter event, it lets any code
        /// holding the proxy raise OnSetRobotTypeEvent directly with a value of its choosing.
        /// </summary>
        public void SetRobotType(RobotType robotType)
        {
            OnSetRobotTypeEvent?.Invoke(robotType);
        }

        /// <summary>
        /// Declared among the relays, but like the request methods near the top it only forwards to
        /// the adapter and returns nothing.
        /// </summary>
        public void Upgrade(string connectionId, UpgradeRequestDto req)
        {
            ConnectionAdapter.Upgrade(connectionId, req);
        }
        /// <summary>
        /// Despite the parameter name, the payload is a plain string key, passed to subscribers as
        /// is. The console variant below behaves the same way.
        /// </summary>
        private void SendLocalPackagesRefreshKey(string req)
        {
            OnSendLocalPackagesRefreshKeyEvent?.Invoke(req);
        }
        private void SendConsolePackagesRefreshKey(string req)
        {
            OnSendConsolePackagesRefreshKeyEvent?.Invoke(req);
        }
        /// <summary>
        /// Shares its payload type with ProxySendLastConsoleUser but feeds a different event.
        /// Subscribers must pick the event that matches the notification they want.
        /// </summary>
        private void ProxySendConsoleUser(ProxyConsoleUserDto req)
        {
            OnProxySendConsoleUserEvent?.Invoke(req);
        }

        private void ProxySendLastConsoleUser(ProxyConsoleUserDto req)
        {
            OnProxySendLastConsoleUserEvent?.Invoke(req);
        }

        /// <summary>
        /// Carries a GlobalTaskSchedulerDto, while SetNextRunTaskScheduler carries a
        /// TaskSchedulerDto. The two next-run notifications arrive on separate events.
        /// </summary>
        private void ProxySetNextRunTaskScheduler(GlobalTaskSchedulerDto req)
        {
            OnProxySetNextRunTaskSchedulerEvent?.Invoke(req);
        }

        private void ProxyNoticeJobPause(ProxyNoticeJobPauseRequest req)
        {
            OnProxyNoticeJobPauseEvent?.Invoke(req);
        }

        /// <summary>
        /// The final relay attached in RegisterEvents. Adding a new adapter event means declaring
        /// an event, writing a relay like this and subscribing it there.
        /// </summary>
        private void ProxyNoticeJobResume(ProxyNoticeJobPauseResume req)
        {
           OnProxyNoticeJobResumeEvent?.Invoke(req);
        }
    }
}
