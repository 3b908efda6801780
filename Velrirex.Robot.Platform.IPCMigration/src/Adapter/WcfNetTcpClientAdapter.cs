/*
 * Puts a WCF net.tcp client behind the IClientConnectionAdapter interface, so the rest of the
 * robot platform talks to one adapter object and never to the client type itself. Outgoing calls
 * go straight to the wrapped client, and each result, sync or awaited, comes back unchanged.
 * Incoming notifications go the other way. At construction the adapter subscribes one private
 * handler to each client event, and that handler raises the adapter event of the same kind. The
 * only shared state is the wrapped client. Consumers must subscribe to the adapter's events before
 * the client raises them, because a notification raised while an adapter event has no subscriber
 * is dropped by the null-conditional invoke.
 */
using Velrirex.DataType.Console;
using Velrirex.Robot.Platform.IPCMigration.Communication.WcfNetTcp;
using Velrirex.Robot.Platform.IPCMigration.Models;
using BraleVex.CommonLib;
using BraleVex.DataContract;
using BraleVex.DataContract.Robot;
using BraleVex.DataContract.Robot.Enums;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velrirex.Robot.Platform.IPCMigration.Adapter
{
    /// <summary>
    /// Sealed pass-through adapter. Every public method maps to exactly one call on the wrapped
    /// client, and every relayed event maps to exactly one client event, with no buffering, retry
    /// or translation in between.
    /// </summary>
    public sealed class WcfNetTcpClientAdapter : IClientConnectionAdapter
    {
        /// <summary>
        /// The wrapped client and the adapter's only state. It is readonly and assigned once in a
        /// constructor, so every forwarded call and every event subscription targets the same
        /// client for the adapter's lifetime.
        /// </summary>
        private readonly WcfNetTcpClient _pipeClient;

        /// <summary>
        /// Builds the client from a ProxyClient description. The endpoint is the plain
        /// concatenation of ServerAddress, "/", and EndpointAddress, so "A" and "B" give "A/B",
        /// while "A/" and "B" give "A//B" because no slash is trimmed.
        /// </summary>
        public WcfNetTcpClientAdapter(ProxyClient client)
        {
            var endpointAddress = client.ServerAddress + "/" + client.EndpointAddress;
            // ConnectId, MaxErrorCount and HeartbeatSec go to the client unchanged. Constructing
            // the client does not connect; a caller still has to call Connect.
            _pipeClient = new WcfNetTcpClient(endpointAddress, client.ConnectId, client.MaxErrorCount, client.HeartbeatSec);
            // Subscriptions happen here, before the adapter is handed to anyone. Any client event
            // raised from this point on is relayed, but it reaches only those adapter subscribers
            // already attached at that moment.
            RegisterEvents();
        }

        /// <summary>
        /// Wraps a client the caller already built, so the caller keeps its own reference to it. A
        /// null client throws NullReferenceException at the first event subscription in
        /// RegisterEvents. Wrapping the same client in two adapters subscribes both, and each
        /// receives every notification.
        /// </summary>
        public WcfNetTcpClientAdapter(WcfNetTcpClient pipeClient)
        {
            _pipeClient = pipeClient;
            RegisterEvents();
        }

        /// <summary>
        /// Attaches the four connection lifecycle events first, then the robot events. Nothing in
        /// this class ever detaches them, not even DisConnect, so the client keeps a reference to
        /// this adapter for as long as the client lives.
        /// </summary>
        private void RegisterEvents()
        {
            _pipeClient.OnServerRunning += OnServerRunning;
            _pipeClient.OnTerminateWorkflow += OnTerminateWorkflow;
            _pipeClient.OnCommunicationError += PipeClient_OnCommunicationError;
            _pipeClient.OnConfirmClientDoneEvent += OnConfirmClientDone;
            RegisterRobotEvents();
        }

        /// <summary>
        /// Relays the client's confirm-client-done notification. If nobody subscribes to
        /// OnConfirmClientDoneEvent, the call does nothing.
        /// </summary>
        private void OnConfirmClientDone()
        {
            OnConfirmClientDoneEvent?.Invoke();
        }

        /// <summary>
        /// Relays a communication error with no details attached. Subscribers learn only that an
        /// error happened; any error count or cause stays inside the client.
        /// </summary>
        private void PipeClient_OnCommunicationError()
        {
            OnCommunicationErrorEvent?.Invoke();
        }

        /// <summary>
        /// Relays the client's terminate-workflow notification as OnTerminateWorkflowEvent. With no
        /// subscriber, the notification is dropped.
        /// </summary>
        private void OnTerminateWorkflow()
        {
            OnTerminateWorkflowEvent?.Invoke();
        }

        /// <summary>
        /// Raised only through OnMessageReceived. Resume and pause are relayed from the client's
        /// OnResumeEvent and OnPauseEvent by OnResume and OnPause.
        /// </summary>
        public event Action<ExecutorData> OnDataReceivedEvent;
        public event Action OnResumeEvent;
        public event Action OnPauseEvent;

        /// <summary>
        /// Passes the connection id to the client exactly as given. The adapter does not check or
        /// store it.
        /// </summary>
        public void SetConnectSucceed(string connectedId)
        {
            _pipeClient.SetConnectSucceed(connectedId);
        }

        public void UpdateStepResult(StepResultDto stepResultDto)
        {
            _pipeClient.UpdateStepResult(stepResultDto);
        }

        /// <summary>
        /// The one synchronous request-reply in this group. The console result comes straight from
        /// the client, and any exception the client throws reaches the caller.
        /// </summary>
        public ConsoleResult RequestConsoleAgent(ConsoleRequest request)
        {
            return _pipeClient.RequestConsoleAgent(request);
        }

        public event Action OnServerRunningEvent;
        public event Action OnTerminateWorkflowEvent;
        public event Action OnCommunicationErrorEvent;
        public event Action OnConfirmClientDoneEvent;

        /// <summary>
        /// Maps Connect onto the client's TryConnect. The adapter adds no retry, wait or result
        /// check of its own; WaitServerAvailable is a separate call.
        /// </summary>
        public void Connect()
        {
            _pipeClient.TryConnect();
        }

        /// <summary>
        /// The timeout is in milliseconds and goes through unscaled, so passing 5000 waits up to 5
        /// seconds. The boolean result is the client's own.
        /// </summary>
        public bool WaitServerAvailable(int timeoutByMilliseconds)
        {
            return _pipeClient.WaitServerAvailable(timeoutByMilliseconds);
        }

        public void SendWorkflowState(ExecutorData data)
        {
            _pipeClient.SendWorkflowState(data);
        }

        /// <summary>
        /// Disconnects the client but leaves every event subscription in place. Events the client
        /// raises afterwards are still relayed.
        /// </summary>
        public void DisConnect()
        {
            _pipeClient.DisConnect();
        }

        public void SendLogMessage(LogObject data)
        {
            _pipeClient.SendLogMessage(data);
        }

        public void Report(ReportObject reportObject)
        {
            _pipeClient.Report(reportObject);
        }

        /// <summary>
        /// Only the file name crosses into the client here. Reading or uploading the file is up to
        /// the client.
        /// </summary>
        public void SendScreenshot(string fileName)
        {
            _pipeClient.SendScreenshot(fileName);
        }

        /// <summary>
        /// The level number is forwarded as an int with no range check in the adapter.
        /// </summary>
        public void SetLogLevel(int levelNumber)
        {
            _pipeClient.SetLogLevel(levelNumber);
        }

        public void SendWorkflowResult(WorkflowResultDto dto)
        {
            _pipeClient.SendWorkflowResult(dto);
        }

        /// <summary>
        /// Re-raises received executor data as OnDataReceivedEvent. The data object is passed
        /// through by reference, not copied.
        /// </summary>
        private void OnMessageReceived(ExecutorData data)
        {
            OnDataReceivedEvent?.Invoke(data);
        }

        /// <summary>
        /// Relays the client's resume notification. OnPause below does the same for pause, and both
        /// are attached in RegisterRobotEvents.
        /// </summary>
        private void OnResume()
        {
            OnResumeEvent?.Invoke();
        }

        private void OnPause()
        {
            OnPauseEvent?.Invoke();
        }

        private void OnServerRunning()
        {
            OnServerRunningEvent?.Invoke();
        }

        /// <summary>
        /// Like the other one-way calls, this returns nothing. Any outcome has to come back later
        /// through one of the relayed events.
        /// </summary>
        public void RequestEnd()
        {
            _pipeClient.RequestEnd();
        }
        /// <summary>
        /// From here on, most requests take an explicit connectionId. The adapter passes it along
        /// unchanged and does not fill it in from the id given to SetConnectSucceed.
        /// </summary>
        public void RequestMonitorInfos(string connectionId, GetMonitorInfoRequest req)
        {
            _pipeClient.RequestMonitorInfos(connectionId, req);
        }
        public void CheckVersion(string connectionId)
        {
            _pipeClient.CheckVersion(connectionId);
        }

        public void AddWindowsUser(string connectionId, UserDto user)
        {
            _pipeClient.AddWindowsUser(connectionId, user);
        }

        public void DelWindowsUser(string connectionId, string userName)
        {
            _pipeClient.DelWindowsUser(connectionId, userName);
        }

        public void ExecutingHeartbeat(string connectionId, string jobId)
        {
            _pipeClient.ExecutingHeartbeat(connectionId,jobId);
        }

        public void SaveConfiguration(string connectionId, RobotConfigurationPerUserDto config)
        {
            _pipeClient.SaveConfiguration(connectionId, config);
        }

        public BaseResponse<List<JobRecordDto>> GetJobRecords(string connectionId, GetJobRecordsRequest req)
        {
            return _pipeClient.GetJobRecords(connectionId, req);
        }
        
        public BaseResponse<List<WorkflowPackageDto>> GetLocalPackagesV2(string connectionId, GetLocalPackagesRequest req)
        {
            return _pipeClient.GetLocalPackagesV2(connectionId, req);
        }

        /// <summary>
        /// The async methods await the client's task and return its result. A faulted client task
        /// rethrows its exception at this await, and from there to the caller's await.
        /// </summary>
        public async Task<BaseResponse<List<WorkflowPackageDto>>> GetConsolePackages(string connectionId,
            GetConsolePackagesRequest req)
        {
            return await _pipeClient.GetConsolePackages(connectionId,req);
        }
        
        public async Task<BaseResponse<List<WorkflowPackageVersionDto>>> GetConsolePackageVersions(string connectionId,
            GetConsolePackageVersionsRequest req)
        {
            return await _pipeClient.GetConsolePackageVersions(connectionId,req);
        }
        
        /// <summary>
        /// Synchronous like GetLocalPackagesV2, and it takes the same request type. The count comes
        /// back wrapped in a BaseResponse exactly as the client produced it.
        /// </summary>
        public BaseResponse<int> GetLocalPackageCount(string connectionId, GetLocalPackagesRequest req)
        {
            return _pipeClient.GetLocalPackageCount(connectionId, req);
        }
        
        public BaseResponse<string> GetLocalPackageMaxVersion(string connectionId, GetLocalPackageMaxVersionRequest req)
        {
            return _pipeClient.GetLocalPackageMaxVersion(connectionId, req);
        }

        public BaseResponse ImportLocalPackage(string connectionId, ImportPackageRequest req)
        {
            return _pipeClient.ImportLocalPackage(connectionId, req);
        }
        
        public BaseResponse DeleteLocalPackageVersion(string connectionId, DeleteLocalPackageVersionRequest req)
        {
            return _pipeClient.DeleteLocalPackageVersion(connectionId, req);
        }
        
        public void SendTelemetryLog(string connectionId, TelemetryLogDto log)
        {
            _pipeClient.SendTelemetryLog(connectionId,log);
        }
        
        /// <summary>
        /// StopJob, PauseJob and ResumeJob are one-way. Job state changes come back through
        /// OnReportJobStatusEvent and the proxy pause/resume notice events, not as return values.
        /// </summary>
        public void StopJob(string connectionId,StopJobRequest req)
        {
            _pipeClient.StopJob(connectionId, req);
        }
        
        public void PauseJob(string connectionId,PauseJobRequest req)
        {
            _pipeClient.PauseJob(connectionId, req);
        }
        
        public void ResumeJob(string connectionId,ResumeJobRequest req)
        {
            _pipeClient.ResumeJob(connectionId, req);
        }

        /// <summary>
        /// ActivateV2, BindV2 and UnbindV2 return the client's BaseResponse directly. Activation
        /// completion is also signalled separately through OnNoticeActivateFinishEvent.
        /// </summary>
        public BaseResponse ActivateV2(string connectionId, ActivateRequest req)
        {
            return _pipeClient.ActivateV2(connectionId, req);
        }
        
        public BaseResponse BindV2(string connectionId, RobotBindConfigDto dto)
        {
            return _pipeClient.BindV2(connectionId, dto);
        }
        
        public BaseResponse UnbindV2(string connectionId)
        {
            return _pipeClient.UnbindV2(connectionId);
        }
        
        public async Task<BaseResponse<MonitorInitDto>> MonitorInitV3(string connectionId, MonitorInitRequest req)
        {
            return await _pipeClient.MonitorInitV3(connectionId, req);
        }
        
        public async Task<BaseResponse<RunJobDto>> RunJobV2(string connectionId, RunJobRequest req)
        {
            return await _pipeClient.RunJobV2(connectionId, req);
        }
        
        public async Task<BaseResponse<JobStatusDto>> GetJobStatus(string connectionId, GetJobStatusRequest req)
        {
            return await _pipeClient.GetJobStatus(connectionId, req);
        }
        
        public async Task<BaseResponse<CheckVersionDto>> CheckVersionV2(string connectionId)
        {
            return await _pipeClient.CheckVersionV2(connectionId);
        }
        
        public async Task<BaseResponse> SaveTaskScheduler(string connectionId, SaveTaskSchedulerRequest req)
        {
            return await _pipeClient.SaveTaskScheduler(connectionId, req);
        }
        
        public async Task<BaseResponse<ProxyBatchCancelJobsResult>> ProxyBatchCancelJobs(string connectionId, ProxyBatchCancelJobsRequest req)
        {
            return await _pipeClient.ProxyBatchCancelJobs(connectionId, req);
        }
        
        public async Task<BaseResponse<List<TaskSchedulerDto>>> QueryTaskScheduler(string connectionId, QueryTaskSchedulerRequest req)
        {
            return await _pipeClient.QueryTaskScheduler(connectionId, req);
        }
        
        public async Task<BaseResponse> DeleteTaskScheduler(string connectionId, DeleteTaskSchedulerRequest req)
        {
            return await _pipeClient.DeleteTaskScheduler(connectionId, req);
        }
        
        public async Task<BaseResponse<List<GlobalTaskSchedulerDto>>> ProxyQueryGlobalTaskScheduler(string connectionId, ProxyQueryGlobalTaskSchedulerRequest req)
        {
            return await _pipeClient.ProxyQueryGlobalTaskScheduler(connectionId, req);
        }
        
        /// <summary>
        /// The console-session calls are mostly async. ProxyConsoleThirdLogin below is the
        /// exception: it blocks and returns a BaseResponse directly.
        /// </summary>
        public async Task<BaseResponse> ProxyRefreshConsoleUserInfoAsync(string connectionId, ProxyRefreshConsoleUserInfoRequest req)
        {
            return await _pipeClient.ProxyRefreshConsoleUserInfoAsync(connectionId, req);
        }

        public async Task<BaseResponse> ProxyConsoleLogoutAsync(string connectionId, ProxyConsoleLogoutRequest req)
        {
            return await _pipeClient.ProxyConsoleLogoutAsync(connectionId, req);
        }

        public async Task<BaseResponse<ProxyConsoleOperationDto>> ProxySendConsoleOperation(string connectionId, ProxyConsoleOperationRequest req)
        {
            return await _pipeClient.ProxySendConsoleOperation(connectionId, req);
        }

        public async Task<BaseResponse<ProxyQueryConsoleDataDto>> ProxyQueryConsoleDataAsync(string connectionId, ProxyQueryConsoleDataRequest req)
        {
            return await _pipeClient.ProxyQueryConsoleDataAsync(connectionId, req);
        }
        
        public async Task<BaseResponse> ProxyConsoleLoginAsync(string connectionId, ProxyConsoleLoginRequest req)
        {
            return await _pipeClient.ProxyConsoleLoginAsync(connectionId, req);
        }

        /// <summary>
        /// Synchronous, unlike ProxyConsoleLoginAsync. The caller's thread waits for however long
        /// the client takes.
        /// </summary>
        public BaseResponse ProxyConsoleThirdLogin(string connectionId, ProxyConsoleThirdLoginRequest req)
        {
            return _pipeClient.ProxyConsoleThirdLogin(connectionId, req);
        }

        public async Task<BaseResponse<TaskSchedulerDto>> GetTaskScheduler(string connectionId, GetTaskSchedulerRequest req)
        {
            return await _pipeClient.GetTaskScheduler(connectionId, req);
        }
        
        
        /// <summary>
        /// One-way upgrade request. Progress and outcome come back through OnUpgradeNotifyEvent and
        /// OnSendUpgradeResultEvent.
        /// </summary>
        public void Upgrade(string connectionId, UpgradeRequestDto req)
        {
            _pipeClient.Upgrade(connectionId, req);
        }
        
        public async Task<BaseResponse<ProxyShortcutDto>> GetShortcutAsync(string connectionId, ProxyGetShortcutRequest req)
        {
            return await _pipeClient.GetShortcutAsync(connectionId, req);
        }

        public async Task<BaseResponse<RunJobDto>> ExecuteShortcutAsync(string connectionId, ProxyExecuteShortcutRequest req)
        {
            return await _pipeClient.ExecuteShortcutAsync(connectionId, req);
        }

        public async Task<BaseResponse<ProxyShortcutDto>> SaveShortcutAsync(string connectionId, ProxySaveShortcutRequest req)
        {
            return await _pipeClient.SaveShortcutAsync(connectionId, req);
        }

        /// <summary>
        /// Robot-side notifications. Each is raised only by its matching private handler, which
        /// RegisterRobotEvents attaches to the client event of the same name.
        /// </summary>
        public event Action<RobotConnectionStatus> OnSetRobotConnectionStatusEvent;
        public event Action<List<UserDto>> OnSetUsersEvent;
        public event Action<RobotBindConfigDto> OnSetRobotBindConfigEvent;
        public event Action<GlobalTaskSchedulerDto> OnProxySetNextRunTaskSchedulerEvent;
        public event Action OnNoticeActivateFinishEvent;
        public event Action<ActivateTypes> OnSetActivateTypeEvent;
        public event Action<string> OnSetRobotNameEvent;
        public event Action<List<JobRecordDto>> OnSendPackageVersionLatestJobRecordsEvent;
        public event Action<ReportJobStatusDto> OnReportJobStatusEvent;
        public event Action<ProxyConsoleUserDto> OnProxySendLastConsoleUserEvent;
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
        public event Action<NoticeObject> OnNoticeReceivedEvent;
        public event Action<ProxyConsoleUserDto> OnProxySendConsoleUserEvent;
        public event Action OnJobRecordUpdateReceivedEvent;
        public event Action<string> OnSendLocalPackagesRefreshKeyEvent;
        public event Action<string> OnSendConsolePackagesRefreshKeyEvent;
        /// <summary>
        /// Resume notices carry the type ProxyNoticeJobPauseResume and pause notices carry
        /// ProxyNoticeJobPauseRequest. Both are relayed as they arrive.
        /// </summary>
        public event Action<ProxyNoticeJobPauseResume> OnProxyNoticeJobResumeEvent;
        public event Action<ProxyNoticeJobPauseRequest> OnProxyNoticeJobPauseEvent;

        /// <summary>
        /// Subscribes each robot event exactly once per adapter. Adding a new relayed event takes
        /// three steps: declare it above, add a private handler below, and attach that handler
        /// here; skipping the attach step leaves the event silent.
        /// </summary>
        private void RegisterRobotEvents()
        {
            _pipeClient.OnSetRobotConnectionStatusEvent += SetRobotConnectionStatus;
            _pipeClient.OnSetUsersEvent += SetUsers;
            _pipeClient.OnSetRobotBindConfigEvent += SetRobotBindConfig;
            _pipeClient.OnNoticeActivateFinishEvent += NoticeActivateFinish;
            
            _pipeClient.OnSetActivateTypeEvent += SetActivateType;
            _pipeClient.OnSetRobotNameEvent += SetRobotName;
            
            _pipeClient.OnSendPackageVersionLatestJobRecordsEvent += SendPackageVersionLatestJobRecords;
            
            _pipeClient.OnReportJobStatusEvent += ReportJobStatus;

            _pipeClient.OnSetRobotConfigurationEvent += SetRobotConfiguration;
            _pipeClient.OnSetRobotVersionEvent += SetRobotVersion;
            _pipeClient.OnSendMachineCodeEvent += SendMachineCode;
            _pipeClient.OnUpgradeNotifyEvent += UpgradeNotify;
            _pipeClient.OnSendUpgradeResultEvent += SendUpgradeResult;
            _pipeClient.OnHandleErrorEvent += HandleError;
            _pipeClient.OnProxySendConsoleUserEvent += ProxySendConsoleUser;
            _pipeClient.OnHandleErrorCodeEvent += HandleErrorCode;
            _pipeClient.OnSetLicenseInfoEvent += SetLicenseInfo;
            
            _pipeClient.OnSetRobotTypeEvent += SetRobotType;
            
            _pipeClient.OnSendJobLogEvent += SendJobLog;

            _pipeClient.OnSendActivateInfoEvent += SendActivateInfo;
            _pipeClient.OnProxySendLastConsoleUserEvent += ProxySendLastConsoleUser;

            _pipeClient.OnSetNextRunTaskSchedulerEvent += SetNextRunTaskScheduler;
            // Pause, resume, notice and job-record-update events are handled by On-prefixed
            // handlers. Their adapter events are named OnPauseEvent, OnResumeEvent,
            // OnNoticeReceivedEvent and OnJobRecordUpdateReceivedEvent.
            _pipeClient.OnPauseEvent += OnPause;
            _pipeClient.OnResumeEvent += OnResume;
            _pipeClient.OnNoticeReceivedEvent += OnNoticeReceived;
            _pipeClient.OnJobRecordUpdateReceivedEvent += OnJobRecordUpdateReceived;
            _pipeClient.OnProxySetNextRunTaskSchedulerEvent += ProxySetNextRunTaskScheduler;
            _pipeClient.OnSendLocalPackagesRefreshKeyEvent += SendLocalPackagesRefreshKey;
            _pipeClient.OnSendConsolePackagesRefreshKeyEvent += SendConsolePackagesRefreshKey;
            _pipeClient.OnProxyNoticeJobResumeEvent += ProxyNoticeJobResume;
            _pipeClient.OnProxyNoticeJobPauseEvent += ProxyNoticeJobPause;
        }

        /// <summary>
        /// Like every handler below, this invokes its adapter event through a null-conditional. The
        /// payload object goes to subscribers unchanged, or is dropped if there are none.
        /// </summary>
        private void SendActivateInfo(ActivateInfoDto obj)
        {
            OnSendActivateInfoEvent?.Invoke(obj);
        }

        private void SendJobLog(LogObject obj)
        {
            OnSendJobLogEvent?.Invoke(obj);
        }

        private void SetRobotConnectionStatus(RobotConnectionStatus connectionStatus)
        {
            OnSetRobotConnectionStatusEvent?.Invoke(connectionStatus);
        }

        /// <summary>
        /// The user list is passed by reference. A subscriber that changes it changes the same list
        /// any later subscriber receives.
        /// </summary>
        private void SetUsers(List<UserDto> users)
        {
            OnSetUsersEvent?.Invoke(users);
        }

        private void SetRobotBindConfig(RobotBindConfigDto bindConfig)
        {
            OnSetRobotBindConfigEvent?.Invoke(bindConfig);
        }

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

        private void SendPackageVersionLatestJobRecords(List<JobRecordDto> records)
        {
            OnSendPackageVersionLatestJobRecordsEvent?.Invoke(records);
        }

        private void ReportJobStatus(ReportJobStatusDto dto)
        {
            OnReportJobStatusEvent?.Invoke(dto);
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
        /// The parameter is the string the client raised, here named as a download location. It is
        /// passed on without parsing.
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
        /// Carries a string key for the error. HandleErrorCode below carries an ErrorCodes value
        /// instead, and the two reach different adapter events.
        /// </summary>
        private void HandleError(string errorMessageKey)
        {
            OnHandleErrorEvent?.Invoke(errorMessageKey);
        }

        private void HandleErrorCode(ErrorCodes errorCode)
        {
            OnHandleErrorCodeEvent?.Invoke(errorCode);
        }

        private void SetLicenseInfo(LicenseInfoDto license)
        {
            OnSetLicenseInfoEvent?.Invoke(license);
        }

        private void SetRobotType(RobotType robotType)
        {
            OnSetRobotTypeEvent?.Invoke(robotType);
        }

        /// <summary>
        /// Relays the next scheduled task as a TaskSchedulerDto. ProxySetNextRunTaskScheduler
        /// further down relays the global variant as a GlobalTaskSchedulerDto.
        /// </summary>
        private void SetNextRunTaskScheduler(TaskSchedulerDto req)
        {
            OnSetNextRunTaskSchedulerEvent?.Invoke(req);
        }

        private void OnNoticeReceived(NoticeObject noticeObject)
        {
            OnNoticeReceivedEvent?.Invoke(noticeObject);
        }

        private void OnJobRecordUpdateReceived()
        {
            OnJobRecordUpdateReceivedEvent?.Invoke();
        }

        /// <summary>
        /// The local and console package refresh keys travel as plain strings on two separate
        /// events, so a subscriber can tell which package list the key belongs to.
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
        /// ProxySendConsoleUser and ProxySendLastConsoleUser share the ProxyConsoleUserDto payload
        /// type but feed different adapter events.
        /// </summary>
        private void ProxySendConsoleUser(ProxyConsoleUserDto req)
        {
            OnProxySendConsoleUserEvent?.Invoke(req);
        }

        private void ProxySendLastConsoleUser(ProxyConsoleUserDto req)
        {
            OnProxySendLastConsoleUserEvent?.Invoke(req);
        }

        private void ProxySetNextRunTaskScheduler(GlobalTaskSchedulerDto req)
        {
            OnProxySetNextRunTaskSchedulerEvent?.Invoke(req);
        }
        
        /// <summary>
        /// Relays the pause notice to OnProxyNoticeJobPauseEvent. ProxyNoticeJobResume below relays
        /// the resume notice the same way.
        /// </summary>
        private void ProxyNoticeJobPause(ProxyNoticeJobPauseRequest req)
        {
            OnProxyNoticeJobPauseEvent?.Invoke(req);
        }
        
        private void ProxyNoticeJobResume(ProxyNoticeJobPauseResume req)
        {
            OnProxyNoticeJobResumeEvent?.Invoke(req);
        }
    }
}
