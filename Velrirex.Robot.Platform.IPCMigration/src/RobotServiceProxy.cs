/*
 * Connects an IServerConnectionAdapter to the rest of the robot program in both directions.
 * Outgoing calls pass a connection id and payload to the adapter. The constructor subscribes
 * private handlers to the adapter's events, and each handler re-raises a matching public event and
 * hands any subscriber answer back to the adapter. Launching a workflow builds a ProxyClient,
 * encodes it as Base64 JSON for a start function the caller supplies, and tracks the resulting
 * process id per connection until that process exits. The process-id dictionary is the only
 * mutable shared state and is guarded by locking on itself. Construct first, then Start, then
 * Stop.
 */
using BraleVex.DataContract;
using Privilege = Velrirex.Robot.Common.Enums.Privilege;
using BraleVex.DataContract.Robot;
using BraleVex.DataContract.Robot.Enums;
using Velrirex.DataType.Console;
using Velrirex.Robot.Platform.IPCMigration.Adapter;
using Velrirex.Robot.Platform.IPCMigration.Adapter.Robot;
using Velrirex.Robot.Platform.IPCMigration.Exceptions;
using Velrirex.Robot.Platform.IPCMigration.Helper;
using Velrirex.Robot.Platform.IPCMigration.Models;
using SharedResources;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using BraleVex.CommonLib;
using Newtonsoft.Json;

namespace Velrirex.Robot.Platform.IPCMigration
{
    /// <summary>
    /// One instance is both the outgoing API and the sink for the adapter's incoming events.
    /// Subscribers to its public events tell callers apart only by the connection id argument;
    /// WorkflowStateReceivedEvent carries no id at all.
    /// </summary>
    public class RobotServiceProxy : IRobotServiceProxy, IMonitorApisWithConnectionId, IServiceCallback, IProxy
    {
        /// <summary>
        /// Used only as input to ProxyServerHelper.CreateRobotClient when the client description
        /// for a new executor is built.
        /// </summary>
        private readonly ProxyServer _proxyServer;
        /// <summary>
        /// Path of the executor binary. RunWorkflowAsyncV4 refuses to start anything when no file
        /// exists at this path, and it checks on every call rather than once at construction.
        /// </summary>
        private readonly string _executorPath;
        private readonly Privilege _privilege;

        /// <summary>
        /// Maps a ProxyClient.ConnectId to the OS process id of the executor started for it.
        /// Entries are added after the start function returns and are removed by the wait task once
        /// the process exits. Every read and write locks on this dictionary instance.
        /// </summary>
        private readonly Dictionary<string, int> _executorProcessIdDict;

        /// <summary>
        /// Transport to the connected clients. Most outgoing calls end here, and it raises every
        /// incoming event that this class relays.
        /// </summary>
        private readonly IServerConnectionAdapter _serverAdapter;

        private static readonly VelrirexLogger Logger = VelrirexLogger.GetLogger<RobotServiceProxy>();

        /// <summary>
        /// Copies the executor path and privilege out of config and subscribes to the adapter's
        /// events before returning. Adapter events raised at any point after construction, even
        /// before Start, therefore reach this instance's public events.
        /// </summary>
        public RobotServiceProxy(ProxyServer proxyServer, IServerConnectionAdapter connectionAdapter, RobotProxyConfig config)
        {
            _proxyServer = proxyServer;
            _executorPath = config.ExecutorPath;
            _serverAdapter = connectionAdapter;
            _privilege = config.Privilege;
            _executorProcessIdDict = new Dictionary<string, int>();
            RegisterEvents();
        }

        /// <summary>
        /// Starting the adapter is what lets clients connect. The event handlers are already wired
        /// by the constructor, so nothing else needs to run first.
        /// </summary>
        public void Start()
        {
            _serverAdapter.Start();
        }

        public void Stop()
        {
            // With this guard, Stop does nothing when the adapter was never started or is already
            // stopped.
            if(_serverAdapter.IsRunning())
            {
                _serverAdapter.Stop();
            }
        }

        /// <summary>
        /// Returns null for a connection id that was never launched here. It also returns null once
        /// that executor has exited and the wait task in RunWorkflowAsyncV4 has removed its entry.
        /// A null id makes Dictionary.TryGetValue throw ArgumentNullException.
        /// </summary>
        public int? GetExecutorProcessId(string connectedId)
        {
            lock (_executorProcessIdDict)
            {
                if (_executorProcessIdDict.TryGetValue(connectedId, out var processId))
                {
                    return processId;
                }
            }
            return null;
        }

        public void TerminateWorkflow(string connectedId)
        {
            // An empty string is rejected with ArgumentNullException as well, the same rule
            // GetLastActiveTime follows.
            if (string.IsNullOrEmpty(connectedId))
            {
                throw new ArgumentNullException(nameof(connectedId));
            }
            _serverAdapter.TerminateWorkflow(connectedId);
        }

        /// <summary>
        /// Validates the request, starts an executor through startExecutorFunc, and returns at once
        /// with the process id and a task that completes with the exit code. The caller decides how
        /// the process is launched; this method only supplies the encoded parameter string and
        /// records the returned id. The dictionary clean-up runs inside ProcessWaitTask whether or
        /// not anyone awaits it.
        /// </summary>
        public async Task<RunWorkflowResponse> RunWorkflowAsyncV4(RunWorkflowDto req, Func<string, Task<int>> startExecutorFunc)
        {
            // Checks run in a fixed order, so a request with several problems reports the first
            // one. The order is missing ProjectPath, ProjectName, UserName, then a missing
            // executor file, then a project directory that does not exist, and only then a null
            // start function.
            if (string.IsNullOrEmpty(req.ProjectPath))
            {
                throw new ArgumentNullException(nameof(req.ProjectPath));
            }
            if (string.IsNullOrEmpty(req.ProjectName))
            {
                throw new ArgumentNullException(nameof(req.ProjectName));

            }
            if (string.IsNullOrEmpty(req.UserName))
            {
                throw new ArgumentNullException(nameof(req.UserName));
            }
            // These two failures use VelrirexProxyException with an ErrorCodes value, so callers
            // can tell them apart from the ArgumentNullException raised for missing fields.
            if (!File.Exists(_executorPath))
            {
                throw new VelrirexProxyException(ErrorCodes.ExecutorFileNotExist, null, "Executor file is not found.");
            }
            if (!Directory.Exists(req.ProjectPath))
            {
                throw new VelrirexProxyException(ErrorCodes.ProjectPathInvalid, null, "Project path is invalid.");
            }
            if (startExecutorFunc == null)
            {
                throw new ArgumentNullException(nameof(startExecutorFunc));
            }
            var res = new RunWorkflowResponse();
            // Arguments is cast, not converted, so it must be a Dictionary<string, object> or
            // null. Any other runtime type throws InvalidCastException here, after all validation
            // has passed and before any process starts.
            var client = ProxyServerHelper.CreateRobotClient(_proxyServer, req.JobId, req.ProjectPath, req.ProjectName, req.CultureLang, (Dictionary<string, object>)req.Arguments);
            // The request fields below are copied one-to-one onto the client object that
            // ConstructParams serializes for the executor.
            client.LargeArgumentsFile = req.LargeArgumentsFilePath;
            client.RequiredRunAsAdmin = req.RunAsAdmin;
            // Every executor launched through this method is marked pausable, whatever the request
            // says.
            client.CanPause = true;
            client.EnableRecording = req.EnableRecording;
            client.EnableVideoSubtitleCollect = req.EnableVideoSubtitleCollect;
            client.OutputMediaPath = req.OutputMediaPath;
            client.SubtitleFilePath = req.SubtitleFilePath;
            client.FFmpegPath = req.FfmpegPath;
            client.IsNeedScreenshot = req.IsNeedScreenshot;
            client.LogLevel = req.DefaultLogLevel;
            client.ResultFileName = req.ResultFileName;
            client.RunningAccountInfo = req.RunningAccountInfo;
            client.RunInLocalRdpSession = req.RunInLocalRdpSession;
            client.RobotVersion = req.RobotVersion;
            client.EnableErrorLogScreenshot = req.EnableErrorLogScreenshot;
            client.ConsoleMarketURLList = req.ConsoleMarketURLList;
            // The start function receives the Base64 string and must return the new process id. If
            // it throws, nothing is recorded and no wait task is created.
            var processId = await startExecutorFunc(ConstructParams(client));
            res.ProcessId = processId;

            lock (_executorProcessIdDict)
            {
                // The ConnectId must not already be tracked, because Dictionary.Add throws
                // ArgumentException on a duplicate key. Lookups made before this line runs return
                // null for the new client.
                _executorProcessIdDict.Add(client.ConnectId, processId);
            }
            // The blocking wait runs on a thread-pool thread, so the response does not wait for
            // the executor to finish. The entry is removed before the exit code is returned, so
            // once ProcessWaitTask completes, GetExecutorProcessId yields null for this ConnectId.
            res.ProcessWaitTask = Task.Run(() =>
            {
                var exitCode = ProcessHelper.WaitForExit(processId);
                lock (_executorProcessIdDict)
                {
                    _executorProcessIdDict.Remove(client.ConnectId);
                }
                return exitCode;
            });
            return res;
        }

        /// <summary>
        /// Relays the adapter's OnClientConnectSucceedEvent under the public name
        /// ClientConnectedSucceedEvent.
        /// </summary>
        private void OnClientConnectSucceed(string connectedId)
        {
            ClientConnectedSucceedEvent?.Invoke(connectedId);
        }
        
        /// <summary>
        /// Serializes the client with Json.NET default settings, encodes the JSON as UTF-8 bytes,
        /// then as Base64. The result is a single string with no quotes or spaces. For example, an
        /// object that serializes to {} becomes the bytes 7B 7D and then the string e30=.
        /// </summary>
        private string ConstructParams(ProxyClient client)
        {
            var param = JsonConvert.SerializeObject(client);
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(param));
        }

        /// <summary>
        /// Rejects a null or empty id, then delegates to the adapter, which decides what to return
        /// for an id it does not know.
        /// </summary>
        public DateTime GetLastActiveTime(string connectedId)
        {
            if (string.IsNullOrEmpty(connectedId))
            {
                throw new ArgumentNullException(nameof(connectedId));
            }
            return _serverAdapter.GetLastActiveTime(connectedId);
        }



        /// <summary>
        /// From here down to ProxyNoticeJobResume, each method forwards its connection id and
        /// payload to the adapter method of the same name without checking either. All null
        /// handling is left to the adapter.
        /// </summary>
        public void SetRobotConnectionStatus(string connectionId, RobotConnectionStatus connectionStatus)
        {
            _serverAdapter.SetRobotConnectionStatus(connectionId, connectionStatus);
        }

        public void SetUsers(string connectionId, List<UserDto> users)
        {
            _serverAdapter.SetUsers(connectionId, users);
        }

        public void SetRobotBindConfig(string connectionId, RobotBindConfigDto bindConfig)
        {
            _serverAdapter.SetRobotBindConfig(connectionId, bindConfig);
        }

        public void NoticeActivateFinish(string connectionId)
        {
            _serverAdapter.NoticeActivateFinish(connectionId);
        }

        public void SetActivateType(string connectionId, ActivateTypes activateType)
        {
            _serverAdapter.SetActivateType(connectionId, activateType);
        }

        public void SetRobotName(string connectionId, string name)
        {
            _serverAdapter.SetRobotName(connectionId, name);
        }

        public void SendPackageVersionLatestJobRecords(string connectionId, List<JobRecordDto> records)
        {
            _serverAdapter.SendPackageVersionLatestJobRecords(connectionId, records);
        }

        public void ReportJobStatus(string connectionId, ReportJobStatusDto dto)
        {
            _serverAdapter.ReportJobStatus(connectionId, dto);
        }

        public void SetRobotConfiguration(string connectionId, RobotConfigurationDto conf)
        {
            _serverAdapter.SetRobotConfiguration(connectionId, conf);
        }

        public void SetRobotVersion(string connectionId, string version)
        {
            _serverAdapter.SetRobotVersion(connectionId, version);
        }

        public void SendMachineCode(string connectionId, string machineCode)
        {
            _serverAdapter.SendMachineCode(connectionId, machineCode);
        }

        /// <summary>
        /// The download URL is passed on exactly as given; it is not parsed or checked here.
        /// </summary>
        public void UpgradeNotify(string connectionId, string newVersionDownloadUrl)
        {
            _serverAdapter.UpgradeNotify(connectionId, newVersionDownloadUrl);
        }

        public void SendUpgradeResult(string connectionId, UpgradeDto dto)
        {
            _serverAdapter.SendUpgradeResult(connectionId, dto);
        }

        public void HandleError(string connectionId, string errorMessageKey)
        {
            _serverAdapter.HandleError(connectionId, errorMessageKey);
        }
        /// <summary>
        /// Companion to HandleError that sends a typed ErrorCodes value instead of a message key
        /// string.
        /// </summary>
        public void HandleErrorCode(string connectionId, ErrorCodes errorCode)
        {
            _serverAdapter.HandleErrorCode(connectionId, errorCode);
        }

        public void SetLicenseInfo(string connectionId, LicenseInfoDto license)
        {
            _serverAdapter.SetLicenseInfo(connectionId, license);
        }

        public void SetRobotType(string connectionId, RobotType type)
        {
            _serverAdapter.SetRobotType(connectionId, type);
        }

        public void SendJobLog(string connectionId, LogObject log)
        {
            _serverAdapter.SendJobLog(connectionId, log);
        }

        public void SendActivateInfo(string connectionId, ActivateInfoDto dto)
        {
            _serverAdapter.SendActivateInfo(connectionId, dto);
        }

        /// <summary>
        /// Takes a TaskSchedulerDto, whereas ProxySetNextRunTaskScheduler below takes a
        /// GlobalTaskSchedulerDto.
        /// </summary>
        public void SetNextRunTaskScheduler(string connectionId, TaskSchedulerDto req)
        {
            _serverAdapter.SetNextRunTaskScheduler(connectionId, req);
        }
        public void SendLocalPackagesRefreshKey(string connectionId, string req)
        {
            _serverAdapter.SendLocalPackagesRefreshKey(connectionId, req);
        }
        public void SendConsolePackagesRefreshKey(string connectionId, string req)
        {
            _serverAdapter.SendConsolePackagesRefreshKey(connectionId, req);
        }

        public void ProxySetNextRunTaskScheduler(string connectionId, GlobalTaskSchedulerDto req)
        {
            _serverAdapter.ProxySetNextRunTaskScheduler(connectionId, req);
        }
        /// <summary>
        /// Same payload type as ProxySendConsoleUser; the two differ only in which adapter method
        /// receives it.
        /// </summary>
        public void ProxySendLastConsoleUser(string connectionId, ProxyConsoleUserDto req)
        {
            _serverAdapter.ProxySendLastConsoleUser(connectionId, req);
        }

        public void ProxySendConsoleUser(string connectionId, ProxyConsoleUserDto req)
        {
            _serverAdapter.ProxySendConsoleUser(connectionId, req);
        }

        public void ProxyNoticeJobPause(string connectionId, ProxyNoticeJobPauseRequest req)
        {
            _serverAdapter.ProxyNoticeJobPause(connectionId, req);
        }

        public void ProxyNoticeJobResume(string connectionId, ProxyNoticeJobPauseResume req)
        {
            _serverAdapter.ProxyNoticeJobResume(connectionId, req);
        }

        /// <summary>
        /// These public events mirror the adapter's events and are raised from the private relays
        /// below. Action events are notifications. Func events return the subscriber's answer to
        /// the adapter, and when several handlers are attached, only the last one's return value is
        /// used, as with any multicast delegate.
        /// </summary>
        public event Action<string, GetMonitorInfoRequest> OnRequestMonitorInfosEvent;
        public event Action<string> OnCheckVersionEvent;
        public event Action<string, UserDto> OnAddWindowsUserEvent;
        public event Action<string, string> OnDelWindowsUserEvent;
        public event Action<string, string> OnExecutingHeartbeatEvent;
        public event Action<string, RobotConfigurationPerUserDto> OnSaveConfigurationEvent;
        /// <summary>
        /// When a synchronous Func event has no subscriber, its relay returns null to the adapter.
        /// </summary>
        public event Func<string, GetJobRecordsRequest, BaseResponse<List<JobRecordDto>>> OnGetJobRecordsEvent;
        public event Func<string, GetLocalPackagesRequest, BaseResponse<List<WorkflowPackageDto>>> OnGetLocalPackagesV2Event;
        /// <summary>
        /// Task-returning events are awaited by their relays, so the adapter receives the
        /// subscriber's eventual result wrapped in the relay's own task.
        /// </summary>
        public event Func<string, GetConsolePackagesRequest, Task<BaseResponse<List<WorkflowPackageDto>>>> OnGetConsolePackagesEvent;
        public event Func<string, GetConsolePackageVersionsRequest, Task<BaseResponse<List<WorkflowPackageVersionDto>>>> OnGetConsolePackageVersionsEvent;
        public event Func<string, GetLocalPackagesRequest, BaseResponse<int>> OnGetLocalPackageCountEvent;
        public event Func<string, ProxyBatchCancelJobsRequest, Task<BaseResponse<ProxyBatchCancelJobsResult>>> OnProxyBatchCancelJobsEvent;
        public event Func<string, GetLocalPackageMaxVersionRequest, BaseResponse<string>> OnGetLocalPackageMaxVersionEvent;
        public event Func<string, ImportPackageRequest, BaseResponse> OnImportLocalPackageEvent;
        public event Func<string, DeleteLocalPackageVersionRequest, BaseResponse> OnDeleteLocalPackageVersionEvent;
        public event Action<string, TelemetryLogDto> OnSendTelemetryLogEvent;
        public event Action<string, StopJobRequest> OnStopJobEvent;
        public event Action<string, PauseJobRequest> OnPauseJobEvent;
        public event Action<string, ResumeJobRequest> OnResumeJobEvent;
        public event Action<string, UpgradeRequestDto> OnUpgradeEvent;
        public event Func<string, ActivateRequest, BaseResponse> OnActivateV2Event;
        public event Func<string, RobotBindConfigDto, BaseResponse> OnBindV2Event;
        public event Func<string, BaseResponse> OnUnbindV2Event;
        public event Func<string, MonitorInitRequest, Task<BaseResponse<MonitorInitDto>>> OnMonitorInitV3Event;
        public event Func<string, ProxyQueryGlobalTaskSchedulerRequest, Task<BaseResponse<List<GlobalTaskSchedulerDto>>>> OnProxyQueryGlobalTaskSchedulerEvent;
        public event Func<string, RunJobRequest, Task<BaseResponse<RunJobDto>>> OnRunJobV2Event;
        public event Func<string, GetJobStatusRequest, Task<BaseResponse<JobStatusDto>>> OnGetJobStatusEvent;
        public event Func<string, Task<BaseResponse<CheckVersionDto>>> OnCheckVersionV2Event;
        /// <summary>
        /// The only event without a connection id; any identifying data travels inside
        /// ExecutorData.
        /// </summary>
        public event Action<ExecutorData> WorkflowStateReceivedEvent;
        public event Action<string> ClientConnectedSucceedEvent;
        public event Func<string, ProxyRefreshConsoleUserInfoRequest, Task<BaseResponse>> OnProxyRefreshConsoleUserInfoAsyncEvent;
        public event Func<string, ProxyConsoleLogoutRequest, Task<BaseResponse>> OnProxyConsoleLogoutAsyncEvent;
        public event Func<string, ProxyConsoleOperationRequest, Task<BaseResponse<ProxyConsoleOperationDto>>> OnProxySendConsoleOperationEvent;
        public event Action<string, StepResultDto> UpdateStepResultEvent;
        public event Action<string, LogObject> LogReceivedEvent;
        public event Action<string, ReportObject> ReportReceivedEvent;
        /// <summary>
        /// Raised by OnClientRequestAgent when the adapter raises OnRequestConsoleAuthAgentEvent.
        /// </summary>
        public event Func<string, ConsoleRequest, ConsoleResult> RequestConsoleAgentEvent;
        public event Func<string, SaveTaskSchedulerRequest, Task<BaseResponse>> OnSaveTaskSchedulerEvent;
        public event Func<string, ProxyQueryConsoleDataRequest, Task<BaseResponse<ProxyQueryConsoleDataDto>>> OnProxyQueryConsoleDataAsyncEvent;
        public event Func<string, ProxyConsoleLoginRequest, Task<BaseResponse>> OnProxyConsoleLoginAsyncEvent;
        public event Func<string, ProxyConsoleThirdLoginRequest, BaseResponse> OnProxyConsoleThirdLoginEvent;
        public event Func<string, QueryTaskSchedulerRequest, Task<BaseResponse<List<TaskSchedulerDto>>>> OnQueryTaskSchedulerEvent;
        public event Func<string, DeleteTaskSchedulerRequest, Task<BaseResponse>> OnDeleteTaskSchedulerEvent;
        public event Func<string, ProxyGetShortcutRequest, Task<BaseResponse<ProxyShortcutDto>>> OnGetShortcutAsyncEvent;
        public event Func<string, GetTaskSchedulerRequest, Task<BaseResponse<TaskSchedulerDto>>> OnGetTaskSchedulerEvent;
        public event Func<string, ProxyExecuteShortcutRequest, Task<BaseResponse<RunJobDto>>> OnExecuteShortcutAsyncEvent;
        public event Action<string, string> OnScreenshotReceivedEvent;
        public event Action<string, WorkflowResultDto> OnSendWorkflowResultEvent;
        public event Func<string, ProxySaveShortcutRequest, Task<BaseResponse<ProxyShortcutDto>>> OnSaveShortcutAsyncEvent;

        /// <summary>
        /// This relay and the two that follow it forward their arguments unchanged. The adapter
        /// events feeding them use different names from the public events they raise.
        /// </summary>
        private void OnUpdateStepResultEvent(string connectedId, StepResultDto stepResult)
        {
            UpdateStepResultEvent?.Invoke(connectedId, stepResult);
        }

        private void OnClientLogReceived(string connectId, LogObject log)
        {
            LogReceivedEvent?.Invoke(connectId, log);
        }

        private void OnClientReportReceived(string connectId, ReportObject reportObject)
        {
            ReportReceivedEvent?.Invoke(connectId, reportObject);
        }

        /// <summary>
        /// Wires each listed adapter event to its relay once, at construction. Nothing in this
        /// class removes these handlers, so the adapter's events keep this instance reachable as
        /// long as the adapter itself is.
        /// </summary>
        private void RegisterEvents()
        {
            _serverAdapter.OnProxyBatchCancelJobsEvent += ProxyBatchCancelJobs;
            _serverAdapter.OnRequestMonitorInfosEvent += RequestMonitorInfos;
            _serverAdapter.OnCheckVersionEvent += CheckVersion;
            _serverAdapter.OnAddWindowsUserEvent += AddWindowsUser;
            _serverAdapter.OnDelWindowsUserEvent += DelWindowsUser;
            _serverAdapter.OnExecutingHeartbeatEvent += ExecutingHeartbeat;
            _serverAdapter.OnSaveConfigurationEvent += SaveConfiguration;
            _serverAdapter.OnGetJobRecordsEvent += GetJobRecords;
            _serverAdapter.OnGetLocalPackagesV2Event += GetLocalPackagesV2;
            _serverAdapter.OnGetConsolePackagesEvent += GetConsolePackages;
            _serverAdapter.OnGetConsolePackageVersionsEvent += GetConsolePackageVersions;
            _serverAdapter.OnGetLocalPackageCountEvent += GetLocalPackageCount;
            _serverAdapter.OnGetLocalPackageMaxVersionEvent += GetLocalPackageMaxVersion;
            _serverAdapter.OnImportLocalPackageEvent += ImportLocalPackage;
            _serverAdapter.OnProxyQueryGlobalTaskSchedulerEvent += ProxyQueryGlobalTaskScheduler;
            _serverAdapter.OnDeleteLocalPackageVersionEvent += DeleteLocalPackageVersion;
            _serverAdapter.OnSendTelemetryLogEvent += SendTelemetryLog;
            _serverAdapter.OnStopJobEvent += StopJob;
            _serverAdapter.OnPauseJobEvent += PauseJob;
            _serverAdapter.OnResumeJobEvent += ResumeJob;
            _serverAdapter.OnUpgradeEvent += Upgrade;
            _serverAdapter.OnProxyRefreshConsoleUserInfoAsyncEvent += ProxyRefreshConsoleUserInfoAsync;
            // Four adapter events in this list carry a Client prefix that the public events drop:
            // log, report, workflow state, and connect succeed.
            _serverAdapter.OnClientLogReceivedEvent += OnClientLogReceived;
            _serverAdapter.OnProxyConsoleLogoutAsyncEvent += ProxyConsoleLogoutAsync;
            _serverAdapter.OnClientReportReceivedEvent += OnClientReportReceived;
            _serverAdapter.OnProxySendConsoleOperationEvent += ProxySendConsoleOperation;
            _serverAdapter.OnClientWorkflowStateReceivedEvent += WorkflowStateReceived;
            _serverAdapter.OnClientConnectSucceedEvent += OnClientConnectSucceed;
            _serverAdapter.OnUpdateStepResultEvent += OnUpdateStepResultEvent;
            _serverAdapter.OnActivateV2Event += ActivateV2;
            _serverAdapter.OnBindV2Event += BindV2;
            _serverAdapter.OnUnbindV2Event += UnbindV2;
            _serverAdapter.OnProxyQueryConsoleDataAsyncEvent += ProxyQueryConsoleDataAsync;
            // The adapter name OnRequestConsoleAuthAgentEvent appears publicly as
            // RequestConsoleAgentEvent.
            _serverAdapter.OnRequestConsoleAuthAgentEvent += OnClientRequestAgent;
            _serverAdapter.OnProxyConsoleLoginAsyncEvent += ProxyConsoleLoginAsync;
            _serverAdapter.OnProxyConsoleThirdLoginEvent += ProxyConsoleThirdLogin;
            _serverAdapter.OnMonitorInitV3Event += MonitorInitV3;
            _serverAdapter.OnRunJobV2Event += RunJobV2;
            _serverAdapter.OnGetJobStatusEvent += GetJobStatus;
            _serverAdapter.OnCheckVersionV2Event += CheckVersionV2;
            _serverAdapter.OnSaveTaskSchedulerEvent += SaveTaskScheduler;
            _serverAdapter.OnGetShortcutAsyncEvent += GetShortcutAsync;
            _serverAdapter.OnQueryTaskSchedulerEvent += QueryTaskScheduler;
            _serverAdapter.OnDeleteTaskSchedulerEvent += DeleteTaskScheduler;
            _serverAdapter.OnExecuteShortcutAsyncEvent += ExecuteShortcutAsync;
            _serverAdapter.OnGetTaskSchedulerEvent += GetTaskScheduler;
            _serverAdapter.OnScreenshotReceivedEvent += ScreenshotReceived;
            _serverAdapter.OnSendWorkflowResultEvent += OnSendWorkflowResult;
            _serverAdapter.OnSaveShortcutAsyncEvent += SaveShortcutAsync;
        }

        /// <summary>
        /// Passes on only the file name the adapter supplies; no file is opened or checked here.
        /// </summary>
        private void ScreenshotReceived(string connectionId, string fileName)
        {
            OnScreenshotReceivedEvent?.Invoke(connectionId, fileName);
        }

        private void OnSendWorkflowResult(string connectionId, WorkflowResultDto dto)
        {
            OnSendWorkflowResultEvent?.Invoke(connectionId, dto);
        }

        /// <summary>
        /// Returns null to the adapter when RequestConsoleAgentEvent has no subscriber, and the
        /// last subscriber's result when there are several.
        /// </summary>
        private ConsoleResult OnClientRequestAgent(string connectedId, ConsoleRequest request)
        {
            return RequestConsoleAgentEvent?.Invoke(connectedId, request);
        }
        /// <summary>
        /// Like the other synchronous BaseResponse relays, this yields null when the public event
        /// has no handler.
        /// </summary>
        private BaseResponse ActivateV2(string connectionId, ActivateRequest req)
        {
            return OnActivateV2Event?.Invoke(connectionId, req);
        }

        private BaseResponse BindV2(string connectionId, RobotBindConfigDto dto)
        {
            return OnBindV2Event?.Invoke(connectionId, dto);
        }

        private BaseResponse UnbindV2(string connectionId)
        {
            return OnUnbindV2Event?.Invoke(connectionId);
        }

        /// <summary>
        /// Asynchronous relays await the subscriber's task and return its result. An exception
        /// stored in that task is rethrown here, into the adapter's call.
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

        private async Task<BaseResponse<TaskSchedulerDto>> GetTaskScheduler(string connectionId, GetTaskSchedulerRequest req)
        {
            return await OnGetTaskSchedulerEvent?.Invoke(connectionId, req);
        }

        /// <summary>
        /// Action relays like this one return nothing to the adapter. The call completes once every
        /// subscriber has run, in subscription order.
        /// </summary>
        private void RequestMonitorInfos(string connectionId, GetMonitorInfoRequest req)
        {
            OnRequestMonitorInfosEvent?.Invoke(connectionId, req);
        }

        private void CheckVersion(string connectionId)
        {
            OnCheckVersionEvent?.Invoke(connectionId);
        }

        private void AddWindowsUser(string connectionId, UserDto user)
        {
            OnAddWindowsUserEvent?.Invoke(connectionId, user);
        }

        private void DelWindowsUser(string connectionId, string userName)
        {
            OnDelWindowsUserEvent?.Invoke(connectionId, userName);
        }

        /// <summary>
        /// The second argument is the job id the heartbeat belongs to, forwarded unchanged.
        /// </summary>
        private void ExecutingHeartbeat(string connectionId, string jobId)
        {
            OnExecutingHeartbeatEvent?.Invoke(connectionId, jobId);
        }

        private void SaveConfiguration(string connectionId, RobotConfigurationPerUserDto config)
        {
            OnSaveConfigurationEvent?.Invoke(connectionId, config);
        }

        private BaseResponse<List<JobRecordDto>> GetJobRecords(string connectionId, GetJobRecordsRequest req)
        {
            return OnGetJobRecordsEvent?.Invoke(connectionId, req);
        }

        private BaseResponse<List<WorkflowPackageDto>> GetLocalPackagesV2(string connectionId, GetLocalPackagesRequest req)
        {
            return OnGetLocalPackagesV2Event?.Invoke(connectionId, req);
        }

        private async Task<BaseResponse<List<WorkflowPackageDto>>> GetConsolePackages(string connectionId, GetConsolePackagesRequest req)
        {
            return await OnGetConsolePackagesEvent?.Invoke(connectionId, req);
        }

        private async Task<BaseResponse<List<WorkflowPackageVersionDto>>> GetConsolePackageVersions(string connectionId, GetConsolePackageVersionsRequest req)
        {
            return await OnGetConsolePackageVersionsEvent?.Invoke(connectionId, req);
        }

        /// <summary>
        /// With no subscriber, this yields a null BaseResponse&lt;int&gt;, not a response holding
        /// zero.
        /// </summary>
        private BaseResponse<int> GetLocalPackageCount(string connectionId, GetLocalPackagesRequest req)
        {
            return OnGetLocalPackageCountEvent?.Invoke(connectionId, req);
        }

        private BaseResponse<string> GetLocalPackageMaxVersion(string connectionId, GetLocalPackageMaxVersionRequest req)
        {
            return OnGetLocalPackageMaxVersionEvent?.Invoke(connectionId, req);
        }

        private BaseResponse ImportLocalPackage(string connectionId, ImportPackageRequest req)
        {
            return OnImportLocalPackageEvent?.Invoke(connectionId, req);
        }

        private BaseResponse DeleteLocalPackageVersion(string connectionId, DeleteLocalPackageVersionRequest req)
        {
            return OnDeleteLocalPackageVersionEvent?.Invoke(connectionId, req);
        }

        private void SendTelemetryLog(string connectionId, TelemetryLogDto log)
        {
            OnSendTelemetryLogEvent?.Invoke(connectionId, log);
        }

        private async Task<BaseResponse<ProxyShortcutDto>> GetShortcutAsync(string connectionId, ProxyGetShortcutRequest req)
        {
            return await OnGetShortcutAsyncEvent?.Invoke(connectionId, req);
        }

        /// <summary>
        /// Stop, pause and resume requests arrive here from the adapter and are only relayed. The
        /// proxy's own Pause and Resume methods further down go the other way, out to the adapter.
        /// </summary>
        private void StopJob(string connectionId, StopJobRequest req)
        {
            OnStopJobEvent?.Invoke(connectionId, req);
        }

        private void PauseJob(string connectionId, PauseJobRequest req)
        {
            OnPauseJobEvent?.Invoke(connectionId, req);
        }

        private void ResumeJob(string connectionId, ResumeJobRequest req)
        {
            OnResumeJobEvent?.Invoke(connectionId, req);
        }

        private async Task<BaseResponse<RunJobDto>> ExecuteShortcutAsync(string connectionId, ProxyExecuteShortcutRequest req)
        {
            return await OnExecuteShortcutAsyncEvent?.Invoke(connectionId, req);
        }

        /// <summary>
        /// Awaited like the other asynchronous relays; the subscriber alone decides which jobs are
        /// cancelled and what result is reported.
        /// </summary>
        private async Task<BaseResponse<ProxyBatchCancelJobsResult>> ProxyBatchCancelJobs(string connectionId, ProxyBatchCancelJobsRequest req)
        {
            return await OnProxyBatchCancelJobsEvent?.Invoke(connectionId, req);
        }

        private void Upgrade(string connectionId, UpgradeRequestDto req)
        {
            OnUpgradeEvent?.Invoke(connectionId, req);
        }

        private async Task<BaseResponse<ProxyShortcutDto>> SaveShortcutAsync(string connectionId, ProxySaveShortcutRequest req)
        {
            return await OnSaveShortcutAsyncEvent?.Invoke(connectionId, req);
        }

        
        /// <summary>
        /// Carries no connection id, matching the signature of the adapter's
        /// OnClientWorkflowStateReceivedEvent.
        /// </summary>
        private void WorkflowStateReceived(ExecutorData req)
        {
            WorkflowStateReceivedEvent?.Invoke(req);
        }

        /// <summary>
        /// Takes an executor connection string rather than a connection id and hands it to the
        /// adapter unchanged; Pause below works the same way.
        /// </summary>
        public void Resume(string executorConnectionString)
        {
            _serverAdapter.Resume(executorConnectionString);
        }

        public void Pause(string executorConnectionString)
        {
            _serverAdapter.Pause(executorConnectionString);
        }

        /// <summary>
        /// Outgoing counterpart to the incoming report relay: sends a NoticeObject to the given
        /// connection.
        /// </summary>
        public void Notice(string connectionId, NoticeObject reportObject)
        {
            _serverAdapter.Notice(connectionId, reportObject);
        }

        /// <summary>
        /// Sends only the connection id, so the receiver learns that job records changed but not
        /// which ones.
        /// </summary>
        public void NoticeJobRecordUpdated(string connectionId)
        {
            _serverAdapter.NoticeJobRecordUpdated(connectionId);
        }

        /// <summary>
        /// The console login, third-party login, data query, operation, logout and refresh relays
        /// all follow one pattern. Only third-party login is synchronous, so only it yields null
        /// when there is no subscriber.
        /// </summary>
        private async Task<BaseResponse> ProxyConsoleLoginAsync(string connectionId, ProxyConsoleLoginRequest req)
        {
            return await OnProxyConsoleLoginAsyncEvent?.Invoke(connectionId, req);
        }

        private BaseResponse ProxyConsoleThirdLogin(string connectionId, ProxyConsoleThirdLoginRequest req)
        {
            return OnProxyConsoleThirdLoginEvent?.Invoke(connectionId, req);
        }

        private async Task<BaseResponse<ProxyQueryConsoleDataDto>> ProxyQueryConsoleDataAsync(string connectionId, ProxyQueryConsoleDataRequest req)
        {
            return await OnProxyQueryConsoleDataAsyncEvent?.Invoke(connectionId, req);
        }

        private async Task<BaseResponse<ProxyConsoleOperationDto>> ProxySendConsoleOperation(string connectionId, ProxyConsoleOperationRequest req)
        {
            return await OnProxySendConsoleOperationEvent?.Invoke(connectionId, req);
        }

        private async Task<BaseResponse> ProxyConsoleLogoutAsync(string connectionId, ProxyConsoleLogoutRequest req)
        {
            return await OnProxyConsoleLogoutAsyncEvent?.Invoke(connectionId, req);

        }

        private async Task<BaseResponse> ProxyRefreshConsoleUserInfoAsync(string connectionId, ProxyRefreshConsoleUserInfoRequest req)
        {
            return await OnProxyRefreshConsoleUserInfoAsyncEvent?.Invoke(connectionId, req);
        }

        /// <summary>
        /// The global scheduler query is awaited and its result passed back to the adapter as is.
        /// </summary>
        private async Task<BaseResponse<List<GlobalTaskSchedulerDto>>> ProxyQueryGlobalTaskScheduler(string connectionId, ProxyQueryGlobalTaskSchedulerRequest req)
        {
            return await OnProxyQueryGlobalTaskSchedulerEvent?.Invoke(connectionId, req);
        }
    }
}
