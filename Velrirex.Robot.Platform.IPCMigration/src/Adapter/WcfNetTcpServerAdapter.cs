/*
 * Bridges a WCF net.tcp server to the rest of the platform in both directions. Inbound, each
 * server callback subscribed in the constructor lands in a private forwarder, which re-raises it
 * on a public event of this adapter, so consumers subscribe here and not to the server. Outbound,
 * public methods pass a connection id and payload straight to the server so it can reach that
 * client. All wiring happens once, in the constructor. Each forwarder reads its event only when
 * the server fires, so handlers attached to this adapter later still receive calls. Start, Stop
 * and every per-client method act on the one server built there.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BraleVex.DataContract;
using BraleVex.DataContract.Robot;
using BraleVex.DataContract.Robot.Enums;
using Velrirex.DataType.Console;
using Velrirex.Robot.Platform.IPCMigration.Adapter.Robot;
using Velrirex.Robot.Platform.IPCMigration.Communication.WcfNetTcp;
using Velrirex.Robot.Platform.IPCMigration.Models;

namespace Velrirex.Robot.Platform.IPCMigration.Adapter
{
    /// <summary>
    /// Holds no state beyond the server instance. Every value it returns comes either from the
    /// server or from whichever handler is subscribed to one of its own events.
    /// </summary>
    public sealed class WcfNetTcpServerAdapter : IServerConnectionAdapter, IMonitorApisWithConnectionId
    {
        /// <summary>
        /// Created once in the constructor and never replaced. Every outbound call and every
        /// inbound subscription goes through this instance, and since it is private, only this
        /// class subscribes to it.
        /// </summary>
        private readonly WcfNetTcpServer _pipeServer;

        /// <summary>
        /// Throws ArgumentNullException when proxyServer is null, before any server is built.
        /// Otherwise it creates the server and wires all inbound callbacks. Start is not called
        /// here, so callers must call Start themselves afterwards.
        /// </summary>
        public WcfNetTcpServerAdapter(ProxyServer proxyServer)
        {
            if (proxyServer == null)
            {
                throw new ArgumentNullException(nameof(proxyServer));
            }

            // Both addresses come straight from the proxy object; nothing here checks or
            // normalises them.
            _pipeServer = new WcfNetTcpServer(proxyServer.ServerAddress, proxyServer.EndpointAddress);

            // These subscriptions run in the constructor, before this adapter's Start can be
            // called. The adapter's own events may still have no subscriber at that point, which
            // every forwarder handles with a null-conditional invoke.
            _pipeServer.LogReceivedEvent += PipeClient_MessageReceived;
            _pipeServer.ReportReceivedEvent += PipeClient_ReportReceived;
            // The log level is forwarded by an inline lambda. It reads OnClientLogLevelSettedEvent
            // at the moment the server fires, so later subscribers are seen. No reference to the
            // lambda is kept, so this subscription cannot be removed from the server.
            _pipeServer.LogLevelSettedEvent += levelNumber => OnClientLogLevelSettedEvent?.Invoke(levelNumber);
            _pipeServer.WorkflowStateReceivedEvent += PipeServer_WorkflowStateReceived;
            _pipeServer.ClientConnectSucceedEvent += PipeServer_ClientConnectSucceedEvent;
            _pipeServer.UpdateStepResultEvent += PipeServer_UpdateStepResultEvent;
            _pipeServer.OnClientRequestAgentEvent += PipeServer_ClientRequestAgent;
            _pipeServer.OnScreenshotReceivedEvent += ScreenshotReceived;
            _pipeServer.OnSendWorkflowResultEvent += OnSendWorkflowResult;
            // Wires the second, larger group of server callbacks. It must run only once: a second
            // call would subscribe each forwarder again, and every request would then be forwarded
            // twice.
            RegisterRobotEvents();
        }

        /// <summary>
        /// Returns whatever the handler on OnRequestConsoleAuthAgentEvent returns. With no
        /// subscriber, the null-conditional yields null, so the server receives a null
        /// ConsoleResult. With several subscribers, C# returns only the last handler's result.
        /// </summary>
        private ConsoleResult PipeServer_ClientRequestAgent(string connectedId, ConsoleRequest request)
        {
            return OnRequestConsoleAuthAgentEvent?.Invoke(connectedId, request);
        }

        /// <summary>
        /// The client's connection id is passed along with the result, so subscribers can match
        /// each StepResultDto to the client it came from.
        /// </summary>
        private void PipeServer_UpdateStepResultEvent(string connectedId, StepResultDto stepResult)
        {
            OnUpdateStepResultEvent?.Invoke(connectedId, stepResult);
        }

        private void PipeServer_ClientConnectSucceedEvent(string connectedId)
        {
            OnClientConnectSucceedEvent?.Invoke(connectedId);
        }

        /// <summary>
        /// Unlike the other forwarded callbacks, workflow state carries no connection id, so
        /// subscribers get only the ExecutorData.
        /// </summary>
        private void PipeServer_WorkflowStateReceived(ExecutorData data)
        {
            OnClientWorkflowStateReceivedEvent?.Invoke(data);
        }

        /// <summary>
        /// Returns the server's own start result unchanged. The adapter keeps no running flag of
        /// its own, which is why IsRunning also asks the server.
        /// </summary>
        public bool Start()
        {
            return _pipeServer.Start();
        }

        /// <summary>
        /// Stops the server without touching the event wiring, so all handlers stay attached after
        /// Stop.
        /// </summary>
        public void Stop()
        {
            _pipeServer.Stop();
        }

        /// <summary>
        /// A plain pass-through. Any required ordering between Start and this call is enforced by
        /// the server, not here.
        /// </summary>
        public void SetServerRunning()
        {
            _pipeServer.SetServerRunning();
        }

        /// <summary>
        /// Pause and Resume pass the executor connection string to the server as-is. Nothing here
        /// checks that it names a connected client.
        /// </summary>
        public void Resume(string executorConnectionString)
        {
            _pipeServer.Resume(executorConnectionString);
        }

        public void Pause(string executorConnectionString)
        {
            _pipeServer.Pause(executorConnectionString);
        }

        /// <summary>
        /// Terminates the workflow of one client. The parameterless overload further down calls the
        /// server's parameterless TerminateWorkflow instead.
        /// </summary>
        public void TerminateWorkflow(string connectedId)
        {
            _pipeServer.TerminateWorkflow(connectedId);
        }

        /// <summary>
        /// Events raised toward consumers. Each is fired synchronously from a private forwarder, so
        /// handlers run on whatever thread the server uses for that callback.
        /// </summary>
        public event Action<string, LogObject> OnClientLogReceivedEvent;
        public event Action<string, ReportObject> OnClientReportReceivedEvent;
        public event Action<int> OnClientLogLevelSettedEvent;
        public event Action<ExecutorData> OnClientWorkflowStateReceivedEvent;
        public event Action<string> OnClientConnectSucceedEvent;
        public event Action<string, StepResultDto> OnUpdateStepResultEvent;
        /// <summary>
        /// The only Func in this group. Its return value travels back to the server as the reply to
        /// the client's request.
        /// </summary>
        public event Func<string, ConsoleRequest, ConsoleResult> OnRequestConsoleAuthAgentEvent;
        public event Action<string, string> OnScreenshotReceivedEvent;
        public event Action<string, WorkflowResultDto> OnSendWorkflowResultEvent;

        /// <summary>
        /// Reads the server's IsRunning property on every call; nothing is cached in the adapter.
        /// </summary>
        public bool IsRunning()
        {
            return _pipeServer.IsRunning;
        }

        private void ScreenshotReceived(string connectionId, string fileName)
        {
            OnScreenshotReceivedEvent?.Invoke(connectionId, fileName);
        }

        private void OnSendWorkflowResult(string connectionId, WorkflowResultDto dto)
        {
            OnSendWorkflowResultEvent?.Invoke(connectionId, dto);
        }

        /// <summary>
        /// Null log objects are dropped here, so OnClientLogReceivedEvent subscribers never see a
        /// null payload. The connection id itself is not checked.
        /// </summary>
        private void PipeClient_MessageReceived(string connectedId, LogObject data)
        {
            if (data == null)
            {
                return;
            }
            OnClientLogReceivedEvent?.Invoke(connectedId, data);
        }

        /// <summary>
        /// Same rule as for logs: a null report is ignored and no event is raised.
        /// </summary>
        private void PipeClient_ReportReceived(string connectedId, ReportObject reportObject)
        {
            if (reportObject == null)
            {
                return;
            }
            OnClientReportReceivedEvent?.Invoke(connectedId, reportObject);
        }
        /// <summary>
        /// This overload names no client. It calls the server's parameterless TerminateWorkflow
        /// rather than the per-connection one above.
        /// </summary>
        public void TerminateWorkflow() => _pipeServer.TerminateWorkflow();

        /// <summary>
        /// From here to the event block below, each public method pushes data or a notice to one
        /// client, named by its connection id. It does so by calling the server method of the same
        /// name with the same arguments. The adapter adds no checks, so null or unknown ids and
        /// payloads reach the server unchanged.
        /// </summary>
        public void SetRobotConnectionStatus(string connectionId, RobotConnectionStatus connectionStatus)
            => _pipeServer.SetRobotConnectionStatus(connectionId, connectionStatus);
        public void SetUsers(string connectionId, List<UserDto> users)
            => _pipeServer.SetUsers(connectionId, users);

        public void SetRobotBindConfig(string connectionId, RobotBindConfigDto bindConfig)
            => _pipeServer.SetRobotBindConfig(connectionId, bindConfig);

        public void NoticeActivateFinish(string connectionId) => _pipeServer.NoticeActivateFinish(connectionId);

        public void SetActivateType(string connectionId, ActivateTypes activateType) => _pipeServer.SetActivateType(connectionId, activateType);

        public void SetRobotName(string connectionId, string name) => _pipeServer.SetRobotName(connectionId, name);

        public void SendPackageVersionLatestJobRecords(string connectionId, List<JobRecordDto> records)
            => _pipeServer.SendPackageVersionLatestJobRecords(connectionId, records);

        public void ReportJobStatus(string connectionId, ReportJobStatusDto dto) => _pipeServer.ReportJobStatus(connectionId, dto);

        public void SetRobotConfiguration(string connectionId, RobotConfigurationDto conf) => _pipeServer.SetRobotConfiguration(connectionId, conf);

        public void SetRobotVersion(string connectionId, string version) => _pipeServer.SetRobotVersion(connectionId, version);

        public void SendMachineCode(string connectionId, string machineCode) => _pipeServer.SendMachineCode(connectionId, machineCode);

        /// <summary>
        /// The download address is handed to the server as a plain string; the adapter neither
        /// parses nor checks it.
        /// </summary>
        public void UpgradeNotify(string connectionId, string newVersionDownloadUrl) => _pipeServer.UpgradeNotify(connectionId, newVersionDownloadUrl);

        public void SendUpgradeResult(string connectionId, UpgradeDto dto) => _pipeServer.SendUpgradeResult(connectionId, dto);

        /// <summary>
        /// There are two error paths: this one sends a message key string, and the next one sends a
        /// typed BraleVex.CommonLib.ErrorCodes value.
        /// </summary>
        public void HandleError(string connectionId, string errorMessageKey) => _pipeServer.HandleError(connectionId, errorMessageKey);

        public void HandleErrorCode(string connectionId, BraleVex.CommonLib.ErrorCodes errorCode) => _pipeServer.HandleErrorCode(connectionId, errorCode);

        public void SetLicenseInfo(string connectionId, LicenseInfoDto license) => _pipeServer.SetLicenseInfo(connectionId, license);

        public void SetRobotType(string connectionId, RobotType type) => _pipeServer.SetRobotType(connectionId, type);

        public void SendJobLog(string connectionId, LogObject log) => _pipeServer.SendJobLog(connectionId, log);

        public void SendActivateInfo(string connectionId, ActivateInfoDto dto) => _pipeServer.SendActivateInfo(connectionId, dto);

        public void SetNextRunTaskScheduler(string connectionId, TaskSchedulerDto req) => _pipeServer.SetNextRunTaskScheduler(connectionId, req);

        public void Notice(string connectionId, NoticeObject noticeObject) => _pipeServer.Notice(connectionId, noticeObject);

        public void NoticeJobRecordUpdated(string connectionId) => _pipeServer.NoticeJobRecordUpdated(connectionId);

        /// <summary>
        /// Resume and pause use different request types, ProxyNoticeJobPauseResume and
        /// ProxyNoticeJobPauseRequest, so one request object cannot be reused for the other call.
        /// </summary>
        public void ProxyNoticeJobResume(string connectionId, ProxyNoticeJobPauseResume req) => _pipeServer.ProxyNoticeJobResume(connectionId, req);

        public void ProxyNoticeJobPause(string connectionId, ProxyNoticeJobPauseRequest req) => _pipeServer.ProxyNoticeJobPause(connectionId, req);

        public void ProxySetNextRunTaskScheduler(string connectionId, GlobalTaskSchedulerDto req) => _pipeServer.ProxySetNextRunTaskScheduler(connectionId, req);

        public void ProxySendLastConsoleUser(string connectionId, ProxyConsoleUserDto req) => _pipeServer.ProxySendLastConsoleUser(connectionId, req);

        public void ProxySendConsoleUser(string connectionId, ProxyConsoleUserDto req) => _pipeServer.ProxySendConsoleUser(connectionId, req);

        /// <summary>
        /// The second event group, fed by the forwarders wired in RegisterRobotEvents. Action
        /// events are one-way notices and return nothing to the server. Func events must produce
        /// the reply the server sends back, either directly or as a Task.
        /// </summary>
        public event Action<string, GetMonitorInfoRequest> OnRequestMonitorInfosEvent;
        public event Action<string> OnCheckVersionEvent;
        public event Action<string, UserDto> OnAddWindowsUserEvent;
        public event Action<string, string> OnDelWindowsUserEvent;
        public event Action<string, string> OnExecutingHeartbeatEvent;
        public event Action<string, RobotConfigurationPerUserDto> OnSaveConfigurationEvent;
        /// <summary>
        /// When a synchronous Func event such as this one has no subscriber, its forwarder returns
        /// null to the server. With several subscribers, only the last handler's response is
        /// returned.
        /// </summary>
        public event Func<string, GetJobRecordsRequest, BaseResponse<List<JobRecordDto>>> OnGetJobRecordsEvent;
        public event Func<string, GetLocalPackagesRequest, BaseResponse<List<WorkflowPackageDto>>> OnGetLocalPackagesV2Event;
        /// <summary>
        /// The forwarders await task-returning events like this one. The server therefore gets a
        /// task that completes with the handler's BaseResponse once the handler's own task
        /// completes.
        /// </summary>
        public event Func<string, GetConsolePackagesRequest, Task<BaseResponse<List<WorkflowPackageDto>>>> OnGetConsolePackagesEvent;
        public event Func<string, GetConsolePackageVersionsRequest, Task<BaseResponse<List<WorkflowPackageVersionDto>>>> OnGetConsolePackageVersionsEvent;
        public event Func<string, GetLocalPackagesRequest, BaseResponse<int>> OnGetLocalPackageCountEvent;
        public event Func<string, GetLocalPackageMaxVersionRequest, BaseResponse<string>> OnGetLocalPackageMaxVersionEvent;
        public event Func<string, ImportPackageRequest, BaseResponse> OnImportLocalPackageEvent;
        public event Func<string, DeleteLocalPackageVersionRequest, BaseResponse> OnDeleteLocalPackageVersionEvent;
        public event Func<string, ProxyBatchCancelJobsRequest, Task<BaseResponse<ProxyBatchCancelJobsResult>>> OnProxyBatchCancelJobsEvent;
        public event Action<string, TelemetryLogDto> OnSendTelemetryLogEvent;

        public event Action<string, MonitorInitRequest> OnMonitorInitV2Event;
        public event Action<string, StopJobRequest> OnStopJobEvent;
        public event Action<string, PauseJobRequest> OnPauseJobEvent;
        public event Action<string, ResumeJobRequest> OnResumeJobEvent;
        public event Func<string, ProxyQueryGlobalTaskSchedulerRequest, Task<BaseResponse<List<GlobalTaskSchedulerDto>>>> OnProxyQueryGlobalTaskSchedulerEvent;
        public event Func<string, ActivateRequest, BaseResponse> OnActivateV2Event;
        public event Func<string, RobotBindConfigDto, BaseResponse> OnBindV2Event;
        /// <summary>
        /// Unbind carries no request body; the connection id alone identifies the client.
        /// </summary>
        public event Func<string, BaseResponse> OnUnbindV2Event;
        public event Func<string, MonitorInitRequest, Task<BaseResponse<MonitorInitDto>>> OnMonitorInitV3Event;
        public event Func<string, RunJobRequest, Task<BaseResponse<RunJobDto>>> OnRunJobV2Event;
        public event Func<string, ProxyRefreshConsoleUserInfoRequest, Task<BaseResponse>> OnProxyRefreshConsoleUserInfoAsyncEvent;
        public event Func<string, ProxyConsoleLogoutRequest, Task<BaseResponse>> OnProxyConsoleLogoutAsyncEvent;
        public event Func<string, ProxyConsoleOperationRequest, Task<BaseResponse<ProxyConsoleOperationDto>>> OnProxySendConsoleOperationEvent;
        public event Func<string, SaveTaskSchedulerRequest, Task<BaseResponse>> OnSaveTaskSchedulerEvent;
        public event Func<string, QueryTaskSchedulerRequest, Task<BaseResponse<List<TaskSchedulerDto>>>> OnQueryTaskSchedulerEvent;
        public event Func<string, DeleteTaskSchedulerRequest, Task<BaseResponse>> OnDeleteTaskSchedulerEvent;
        public event Func<string, GetTaskSchedulerRequest, Task<BaseResponse<TaskSchedulerDto>>> OnGetTaskSchedulerEvent;
        public event Func<string, GetJobStatusRequest, Task<BaseResponse<JobStatusDto>>> OnGetJobStatusEvent;
        public event Func<string, ProxyQueryConsoleDataRequest, Task<BaseResponse<ProxyQueryConsoleDataDto>>> OnProxyQueryConsoleDataAsyncEvent;
        public event Func<string, ProxyConsoleLoginRequest, Task<BaseResponse>> OnProxyConsoleLoginAsyncEvent;
        public event Func<string, ProxyConsoleThirdLoginRequest, BaseResponse> OnProxyConsoleThirdLoginEvent;
        public event Func<string, Task<BaseResponse<CheckVersionDto>>> OnCheckVersionV2Event;
        public event Action<string, UpgradeRequestDto> OnUpgradeEvent;
        public event Func<string, ProxyGetShortcutRequest, Task<BaseResponse<ProxyShortcutDto>>> OnGetShortcutAsyncEvent;
        public event Func<string, ProxyExecuteShortcutRequest, Task<BaseResponse<RunJobDto>>> OnExecuteShortcutAsyncEvent;
        public event Func<string, ProxySaveShortcutRequest, Task<BaseResponse<ProxyShortcutDto>>> OnSaveShortcutAsyncEvent;

        /// <summary>
        /// Each line attaches one private forwarder, named after the server event it handles. The
        /// server's callback is then re-raised on the adapter event of the same name, with the
        /// connection id passed first.
        /// </summary>
        private void RegisterRobotEvents()
        {
            _pipeServer.OnRequestMonitorInfosEvent += RequestMonitorInfos;
            _pipeServer.OnProxyBatchCancelJobsEvent += ProxyBatchCancelJobs;
            _pipeServer.OnCheckVersionEvent += CheckVersion;
            _pipeServer.OnAddWindowsUserEvent += AddWindowsUser;
            _pipeServer.OnDelWindowsUserEvent += DelWindowsUser;
            _pipeServer.OnExecutingHeartbeatEvent += ExecutingHeartbeat;
            _pipeServer.OnSaveConfigurationEvent += SaveConfiguration;
            _pipeServer.OnGetJobRecordsEvent += GetJobRecords;
            _pipeServer.OnGetLocalPackagesV2Event += GetLocalPackagesV2;
            _pipeServer.OnProxyQueryGlobalTaskSchedulerEvent += ProxyQueryGlobalTaskScheduler;
            _pipeServer.OnGetConsolePackagesEvent += GetConsolePackages;
            _pipeServer.OnGetConsolePackageVersionsEvent += GetConsolePackageVersions;
            _pipeServer.OnGetLocalPackageCountEvent += GetLocalPackageCount;
            _pipeServer.OnGetLocalPackageMaxVersionEvent += GetLocalPackageMaxVersion;
            _pipeServer.OnImportLocalPackageEvent += ImportLocalPackage;
            _pipeServer.OnDeleteLocalPackageVersionEvent += DeleteLocalPackageVersion;
            _pipeServer.OnProxyRefreshConsoleUserInfoAsyncEvent += ProxyRefreshConsoleUserInfoAsync;
            _pipeServer.OnSendTelemetryLogEvent += SendTelemetryLog;
            _pipeServer.OnProxyConsoleLogoutAsyncEvent += ProxyConsoleLogoutAsync;
            _pipeServer.OnStopJobEvent += StopJob;
            _pipeServer.OnProxySendConsoleOperationEvent += ProxySendConsoleOperation;
            _pipeServer.OnPauseJobEvent += PauseJob;
            _pipeServer.OnResumeJobEvent += ResumeJob;
            _pipeServer.OnActivateV2Event += ActivateV2;
            _pipeServer.OnBindV2Event += BindV2;
            _pipeServer.OnUnbindV2Event += UnbindV2;
            _pipeServer.OnMonitorInitV3Event += MonitorInitV3;
            _pipeServer.OnProxyQueryConsoleDataAsyncEvent += ProxyQueryConsoleDataAsync;
            _pipeServer.OnRunJobV2Event += RunJobV2;
            _pipeServer.OnProxyConsoleLoginAsyncEvent += ProxyConsoleLoginAsync;
            _pipeServer.OnProxyConsoleThirdLoginEvent += ProxyConsoleThirdLogin;
            _pipeServer.OnGetJobStatusEvent += GetJobStatus;
            _pipeServer.OnCheckVersionV2Event += CheckVersionV2;
            _pipeServer.OnSaveTaskSchedulerEvent += SaveTaskScheduler;
            _pipeServer.OnQueryTaskSchedulerEvent += QueryTaskScheduler;
            _pipeServer.OnDeleteTaskSchedulerEvent += DeleteTaskScheduler;
            _pipeServer.OnGetShortcutAsyncEvent += GetShortcutAsync;
            _pipeServer.OnGetTaskSchedulerEvent += GetTaskScheduler;
            _pipeServer.OnExecuteShortcutAsyncEvent += ExecuteShortcutAsync;
            _pipeServer.OnUpgradeEvent += Upgrade;
            _pipeServer.OnSaveShortcutAsyncEvent += SaveShortcutAsync;
        }

        /// <summary>
        /// A synchronous reply: returns the handler's BaseResponse, or null when nothing is
        /// subscribed to OnActivateV2Event.
        /// </summary>
        private BaseResponse ActivateV2(string connectionId, ActivateRequest req)
        {
            return OnActivateV2Event?.Invoke(connectionId, req);
        }

        private BaseResponse BindV2(string connectionId, RobotBindConfigDto dto)
        {
            return OnBindV2Event?.Invoke(connectionId, dto);
        }

        /// <summary>
        /// Same pattern as BindV2, except that the handler receives only the connection id.
        /// </summary>
        private BaseResponse UnbindV2(string connectionId)
        {
            return OnUnbindV2Event?.Invoke(connectionId);
        }

        /// <summary>
        /// This forwarder is itself async, so the server receives a new Task. That Task completes
        /// with the handler's result after the handler's task finishes, and any exception thrown by
        /// the handler's task surfaces through it.
        /// </summary>
        private async Task<BaseResponse<MonitorInitDto>> MonitorInitV3(string connectionId, MonitorInitRequest req)
        {
            return await OnMonitorInitV3Event?.Invoke(connectionId, req);
        }

        private async Task<BaseResponse<RunJobDto>> RunJobV2(string connectionId, RunJobRequest req)
        {
            return await OnRunJobV2Event?.Invoke(connectionId, req);
        }

        private async Task<BaseResponse<JobStatusDto>> GetJobStatus(string connectionId, GetJobStatusRequest req)
        {
            return await OnGetJobStatusEvent?.Invoke(connectionId, req);
        }

        private async Task<BaseResponse<CheckVersionDto>> CheckVersionV2(string connectionId)
        {
            return await OnCheckVersionV2Event?.Invoke(connectionId);
        }

        private async Task<BaseResponse> SaveTaskScheduler(string connectionId, SaveTaskSchedulerRequest req)
        {
            return await OnSaveTaskSchedulerEvent?.Invoke(connectionId, req);
        }

        private async Task<BaseResponse<List<TaskSchedulerDto>>> QueryTaskScheduler(string connectionId, QueryTaskSchedulerRequest req)
        {
            return await OnQueryTaskSchedulerEvent?.Invoke(connectionId, req);
        }

        private async Task<BaseResponse> DeleteTaskScheduler(string connectionId, DeleteTaskSchedulerRequest req)
        {
            return await OnDeleteTaskSchedulerEvent?.Invoke(connectionId, req);
        }

        private async Task<BaseResponse<TaskSchedulerDto>> GetTaskScheduler(string connectionId,
            GetTaskSchedulerRequest req)
        {
            return await OnGetTaskSchedulerEvent?.Invoke(connectionId, req);
        }

        /// <summary>
        /// The one-way notices from here on return nothing to the server; with no subscriber, the
        /// notice is simply not delivered anywhere.
        /// </summary>
        private void RequestMonitorInfos(string connectionId, GetMonitorInfoRequest req) => OnRequestMonitorInfosEvent?.Invoke(connectionId, req);

        private void CheckVersion(string connectionId) => OnCheckVersionEvent?.Invoke(connectionId);

        private void AddWindowsUser(string connectionId, UserDto user) => OnAddWindowsUserEvent?.Invoke(connectionId, user);

        private void DelWindowsUser(string connectionId, string userName) => OnDelWindowsUserEvent?.Invoke(connectionId, userName);

        /// <summary>
        /// Passes the job id string along with the connection id. No timing or tracking is kept
        /// here; the handler decides what the heartbeat means.
        /// </summary>
        private void ExecutingHeartbeat(string connectionId, string jobId) => OnExecutingHeartbeatEvent?.Invoke(connectionId, jobId);

        private void SaveConfiguration(string connectionId, RobotConfigurationPerUserDto config) => OnSaveConfigurationEvent?.Invoke(connectionId, config);

        /// <summary>
        /// These expression-bodied synchronous forwarders behave like ActivateV2: they return the
        /// last handler's response, or null when nothing is subscribed.
        /// </summary>
        private BaseResponse<List<JobRecordDto>> GetJobRecords(string connectionId, GetJobRecordsRequest req) => OnGetJobRecordsEvent?.Invoke(connectionId, req);

        private BaseResponse<List<WorkflowPackageDto>> GetLocalPackagesV2(string connectionId, GetLocalPackagesRequest req) => OnGetLocalPackagesV2Event?.Invoke(connectionId, req);

        /// <summary>
        /// The same awaiting pattern as MonitorInitV3, written as an expression-bodied async
        /// method.
        /// </summary>
        private async Task<BaseResponse<List<WorkflowPackageDto>>> GetConsolePackages(string connectionId, GetConsolePackagesRequest req) => await OnGetConsolePackagesEvent?.Invoke(connectionId, req);

        private async Task<BaseResponse<List<WorkflowPackageVersionDto>>> GetConsolePackageVersions(string connectionId, GetConsolePackageVersionsRequest req) => await OnGetConsolePackageVersionsEvent?.Invoke(connectionId, req);

        private BaseResponse<int> GetLocalPackageCount(string connectionId, GetLocalPackagesRequest req) => OnGetLocalPackageCountEvent?.Invoke(connectionId, req);

        private BaseResponse<string> GetLocalPackageMaxVersion(string connectionId, GetLocalPackageMaxVersionRequest req) => OnGetLocalPackageMaxVersionEvent?.Invoke(connectionId, req);

        private BaseResponse ImportLocalPackage(string connectionId, ImportPackageRequest req) => OnImportLocalPackageEvent?.Invoke(connectionId, req);

        private BaseResponse DeleteLocalPackageVersion(string connectionId, DeleteLocalPackageVersionRequest req) => OnDeleteLocalPackageVersionEvent?.Invoke(connectionId, req);

        private void SendTelemetryLog(string connectionId, TelemetryLogDto log) => OnSendTelemetryLogEvent?.Invoke(connectionId, log);

        private void MonitorInitV2(string connectionId, MonitorInitRequest req) => OnMonitorInitV2Event?.Invoke(connectionId, req);

        private void StopJob(string connectionId, StopJobRequest req) => OnStopJobEvent?.Invoke(connectionId, req);

        /// <summary>
        /// Executing a shortcut replies with a RunJobDto, the same payload type as RunJobV2, so
        /// consumers can treat both results alike.
        /// </summary>
        private async Task<BaseResponse<RunJobDto>> ExecuteShortcutAsync(string connectionId, ProxyExecuteShortcutRequest req) => await OnExecuteShortcutAsyncEvent?.Invoke(connectionId, req);

        private void PauseJob(string connectionId, PauseJobRequest req) => OnPauseJobEvent?.Invoke(connectionId, req);

        private void ResumeJob(string connectionId, ResumeJobRequest req) => OnResumeJobEvent?.Invoke(connectionId, req);
        private void Upgrade(string connectionId, UpgradeRequestDto req) => OnUpgradeEvent?.Invoke(connectionId, req);

        private async Task<BaseResponse<ProxyShortcutDto>> SaveShortcutAsync(string connectionId, ProxySaveShortcutRequest req) => await OnSaveShortcutAsyncEvent?.Invoke(connectionId, req);

        /// <summary>
        /// Outbound: passes the string to the server's SendLocalPackagesRefreshKey for that client.
        /// The console variant below does the same through SendConsolePackagesRefreshKey.
        /// </summary>
        public void SendLocalPackagesRefreshKey(string connectionId, string req) => _pipeServer.SendLocalPackagesRefreshKey(connectionId, req);

        public void SendConsolePackagesRefreshKey(string connectionId, string req) => _pipeServer.SendConsolePackagesRefreshKey(connectionId, req);

        private async Task<BaseResponse<ProxyShortcutDto>> GetShortcutAsync(string connectionId, ProxyGetShortcutRequest req) => await OnGetShortcutAsyncEvent?.Invoke(connectionId, req);

        private async Task<BaseResponse> ProxyConsoleLoginAsync(string connectionId, ProxyConsoleLoginRequest req) => await OnProxyConsoleLoginAsyncEvent?.Invoke(connectionId, req);

        /// <summary>
        /// Third-party login is answered synchronously, while the plain console login above is
        /// awaited.
        /// </summary>
        private BaseResponse ProxyConsoleThirdLogin(string connectionId, ProxyConsoleThirdLoginRequest req) => OnProxyConsoleThirdLoginEvent?.Invoke(connectionId, req);

        private async Task<BaseResponse<ProxyQueryConsoleDataDto>> ProxyQueryConsoleDataAsync(string connectionId, ProxyQueryConsoleDataRequest req) => await OnProxyQueryConsoleDataAsyncEvent?.Invoke(connectionId, req);

        private async Task<BaseResponse<ProxyConsoleOperationDto>> ProxySendConsoleOperation(string connectionId, ProxyConsoleOperationRequest req) => await OnProxySendConsoleOperationEvent?.Invoke(connectionId, req);

        private async Task<BaseResponse> ProxyConsoleLogoutAsync(string connectionId, ProxyConsoleLogoutRequest req) => await OnProxyConsoleLogoutAsyncEvent?.Invoke(connectionId, req);

        private async Task<BaseResponse> ProxyRefreshConsoleUserInfoAsync(string connectionId, ProxyRefreshConsoleUserInfoRequest req) => await OnProxyRefreshConsoleUserInfoAsyncEvent?.Invoke(connectionId, req);

        private async Task<BaseResponse<List<GlobalTaskSchedulerDto>>> ProxyQueryGlobalTaskScheduler(string connectionId, ProxyQueryGlobalTaskSchedulerRequest req) => await OnProxyQueryGlobalTaskSchedulerEvent?.Invoke(connectionId, req);

        private async Task<BaseResponse<ProxyBatchCancelJobsResult>> ProxyBatchCancelJobs(string connectionId, ProxyBatchCancelJobsRequest req) => await OnProxyBatchCancelJobsEvent?.Invoke(connectionId, req);

        /// <summary>
        /// Returns the server's last-active time for the given client. The adapter adds no fallback
        /// for unknown ids, so the result depends entirely on the server.
        /// </summary>
        public DateTime GetLastActiveTime(string connectedId) => _pipeServer.GetLastActiveTime(connectedId);

        /// <summary>
        /// The name differs from the server call: CleanupClient maps to the server's
        /// CleanupSubscriber with the same id. Nothing in the adapter is cleared, because it keeps
        /// no per-client state.
        /// </summary>
        public void CleanupClient(string connectedId) => _pipeServer.CleanupSubscriber(connectedId);
    }
}
