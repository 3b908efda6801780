/*
 * Hosts a CoreWCF net.tcp service on Kestrel and bridges that service to the rest of the
 * application. Inbound calls arrive as static events on WcfNetTcpService. The constructor hooks
 * each one to a private relay that raises a matching instance event, so other code subscribes here
 * rather than to the service. Outbound calls go the other way: the public Set, Send, Notice and
 * Proxy methods pass a connection id and payload straight to static WcfNetTcpService methods.
 * Start builds a fresh host and must run before clients can connect; Stop tears the host down and
 * is also run at the beginning of every Start.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using BraleVex.CommonLib;
using BraleVex.DataContract;
using BraleVex.DataContract.Robot;
using Enums = BraleVex.DataContract.Robot.Enums;
using CoreWCF.Configuration;
using Velrirex.DataType.Console;
using Velrirex.Robot.Platform.IPCMigration.Adapter.Robot;

using DataContractGetJobRecordsRequest = BraleVex.DataContract.Robot.GetJobRecordsRequest;
using DataContractGetConsolePackagesRequest = BraleVex.DataContract.Robot.GetConsolePackagesRequest;
using DataContractGetConsolePackageVersionsRequest = BraleVex.DataContract.Robot.GetConsolePackageVersionsRequest;
using DataContractGetLocalPackagesRequest = BraleVex.DataContract.Robot.GetLocalPackagesRequest;
using DataContractGetLocalPackageMaxVersionRequest = BraleVex.DataContract.Robot.GetLocalPackageMaxVersionRequest;
using DataContractImportPackageRequest = BraleVex.DataContract.Robot.ImportPackageRequest;
using DataContractDeleteLocalPackageVersionRequest = BraleVex.DataContract.Robot.DeleteLocalPackageVersionRequest;
using DataContractTelemetryLogDto = BraleVex.DataContract.Robot.TelemetryLogDto;
using DataContractStopJobRequest = BraleVex.DataContract.Robot.StopJobRequest;
using DataContractPauseJobRequest = BraleVex.DataContract.Robot.PauseJobRequest;
using DataContractResumeJobRequest = BraleVex.DataContract.Robot.ResumeJobRequest;
using DataContractActivateRequest = BraleVex.DataContract.Robot.ActivateRequest;
using DataContractRobotBindConfigDto = BraleVex.DataContract.Robot.RobotBindConfigDto;
using DataContractMonitorInitRequest = BraleVex.DataContract.Robot.MonitorInitRequest;
using DataContractRunJobRequest = BraleVex.DataContract.Robot.RunJobRequest;
using DataContractGetJobStatusRequest = BraleVex.DataContract.Robot.GetJobStatusRequest;
using DataContractSaveTaskSchedulerRequest = BraleVex.DataContract.Robot.SaveTaskSchedulerRequest;
using DataContractQueryTaskSchedulerRequest = BraleVex.DataContract.Robot.QueryTaskSchedulerRequest;
using DataContractDeleteTaskSchedulerRequest = BraleVex.DataContract.Robot.DeleteTaskSchedulerRequest;
using DataContractProxyBatchCancelJobsRequest = BraleVex.DataContract.Robot.ProxyBatchCancelJobsRequest;
using DataContractProxyBatchCancelJobsResult = BraleVex.DataContract.Robot.ProxyBatchCancelJobsResult;
using DataContractProxyQueryGlobalTaskSchedulerRequest = BraleVex.DataContract.Robot.ProxyQueryGlobalTaskSchedulerRequest;
using DataContractGlobalTaskSchedulerDto = BraleVex.DataContract.Robot.GlobalTaskSchedulerDto;
using DataContractProxyRefreshConsoleUserInfoRequest = BraleVex.DataContract.Robot.ProxyRefreshConsoleUserInfoRequest;
using DataContractProxyConsoleLogoutRequest = BraleVex.DataContract.Robot.ProxyConsoleLogoutRequest;
using DataContractGetTaskSchedulerRequest = BraleVex.DataContract.Robot.GetTaskSchedulerRequest;
using DataContractUpgradeRequestDto = BraleVex.DataContract.Robot.UpgradeRequestDto;
using DataContractProxyGetShortcutRequest = BraleVex.DataContract.Robot.ProxyGetShortcutRequest;
using DataContractProxyExecuteShortcutRequest = BraleVex.DataContract.Robot.ProxyExecuteShortcutRequest;
using DataContractProxySaveShortcutRequest = BraleVex.DataContract.Robot.ProxySaveShortcutRequest;
using DataContractProxyConsoleLoginRequest = BraleVex.DataContract.Robot.ProxyConsoleLoginRequest;
using DataContractProxyConsoleThirdLoginRequest = BraleVex.DataContract.Robot.ProxyConsoleThirdLoginRequest;
using DataContractProxyQueryConsoleDataRequest = BraleVex.DataContract.Robot.ProxyQueryConsoleDataRequest;
using DataContractProxySendConsoleOperationRequest = BraleVex.DataContract.Robot.ProxyConsoleOperationRequest;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;
namespace Velrirex.Robot.Platform.IPCMigration.Communication.WcfNetTcp
{
    /// <summary>
    /// Implements IServiceCallback and IMonitorApisWithConnectionId through the forwarding methods
    /// below. Most operations take a connection id, so one server routes traffic to and from many
    /// connected clients without keeping any per-client state of its own.
    /// </summary>
    public sealed class WcfNetTcpServer : WcfNetTcpBase, IServiceCallback, IMonitorApisWithConnectionId
    {
        /// <summary>
        /// Stores the two addresses that CreateNetTcpHost reads later, then attaches handlers to
        /// the static events of WcfNetTcpService. Because those events are static, the handlers
        /// serve whichever service instance CoreWCF creates for a call. Each WcfNetTcpServer
        /// constructed adds its own set of handlers next to any already attached. Subscribing
        /// happens here and not in Start, so restarting the host does not attach the same handlers
        /// again.
        /// </summary>
        public WcfNetTcpServer(string serverAddr, string endpointAddr) : base(SharedResources.VelrirexLogger.GetLogger<WcfNetTcpServer>())
        {
            this.ServerAddress = serverAddr;
            this.EndpointAddress = endpointAddr;

            WcfNetTcpService.LogReceivedEvent += this.OnLogReceived;
            WcfNetTcpService.ReportReceivedEvent += this.OnReportReceived;
            // A lambda instead of a method group, so LogLevelSettedEvent is read when a level
            // arrives rather than when the lambda is attached. No reference to the lambda is kept,
            // so it cannot be detached later with -=.
            WcfNetTcpService.LogLevelSettedEvent += (levelNumber) =>
            {
                this.LogLevelSettedEvent?.Invoke(levelNumber);
            };
            WcfNetTcpService.WorkflowStateReceivedEvent += this.OnWorkflowStateReceived;
            WcfNetTcpService.ClientConnectSucceedEvent += ClientConnectSucceed;
            WcfNetTcpService.UpdateStepResultEvent += OnUpdateStepResultEvent;
            WcfNetTcpService.RequestConsoleAgentEvent += RequestConsoleAgent;
            WcfNetTcpService.ScreenshotReceivedEvent += OnScreenshotReceived;
            WcfNetTcpService.OnSendWorkflowResultEvent += OnSendWorkflowResult;

            // Hooks the robot request and notification events; see RegisterRobotEvents for the
            // full mapping.
            RegisterRobotEvents();
        }

        /// <summary>
        /// The reply is whatever the last subscriber of OnClientRequestAgentEvent returns. When
        /// nothing has subscribed, the null-conditional invoke gives null, and that null goes back
        /// to the service.
        /// </summary>
        private ConsoleResult RequestConsoleAgent(string connectedId, ConsoleRequest request)
        {
            return OnClientRequestAgentEvent?.Invoke(connectedId, request);
        }

        private void OnUpdateStepResultEvent(string connectedId, StepResultDto stepResult)
        {
            this.UpdateStepResultEvent?.Invoke(connectedId, stepResult);
        }

        /// <summary>
        /// The Debug lines bracket the handler, so a matching pair in the log shows the handler
        /// completed. If a subscriber throws, the second line is not written and the exception
        /// propagates back into WcfNetTcpService.
        /// </summary>
        private void ClientConnectSucceed(string connectedId)
        {
            this.Logger.Debug("Server " + connectedId + " Connect Start");
            this.ClientConnectSucceedEvent?.Invoke(connectedId);
            this.Logger.Debug("Server " + connectedId + " Connect Succeed");
        }

        #region Events

        /// <summary>
        /// Raised with the connection id once the service reports that a client has connected.
        /// </summary>
        public event Action<string> ClientConnectSucceedEvent;

        public event Action<string, LogObject> LogReceivedEvent;

        public event Action<string, ReportObject> ReportReceivedEvent;

        public event Action<int> LogLevelSettedEvent;

        /// <summary>
        /// Unlike the other relayed events, this one carries no connection id; only the
        /// ExecutorData payload is passed on.
        /// </summary>
        public event Action<ExecutorData> WorkflowStateReceivedEvent;

        public event Action<string, StepResultDto> UpdateStepResultEvent;

        /// <summary>
        /// The second string is the file name passed up by the service, not image data.
        /// </summary>
        public event Action<string, string> OnScreenshotReceivedEvent;

        public event Action<string, WorkflowResultDto> OnSendWorkflowResultEvent;

        #endregion

        #region Fields

        /// <summary>
        /// This path is appended to the path of ServerAddress when the endpoint is registered.
        /// Leading slashes are trimmed there, so "ipc" and "/ipc" produce the same endpoint.
        /// </summary>
        public readonly string EndpointAddress;
        /// <summary>
        /// A net.tcp URI whose host must be a literal IP address and whose port is the listening
        /// port; CreateNetTcpHost parses both from it.
        /// </summary>
        public readonly string ServerAddress;

        #endregion

        #region Realtime Channel

        /// <summary>
        /// Pause and Resume target an executor by its connection string. The server only forwards
        /// the call and keeps no job state of its own.
        /// </summary>
        public void Pause(string executorConnectionString)
        {
            WcfNetTcpService.Pause(executorConnectionString);
        }

        public void Resume(string executorConnectionString)
        {
            WcfNetTcpService.Resume(executorConnectionString);
        }

        /// <summary>
        /// Sets the running state inside WcfNetTcpService. That state is separate from IsRunning
        /// below, which only reflects this class's host.
        /// </summary>
        public void SetServerRunning()
        {
            WcfNetTcpService.SetServerRunning();
        }

        /// <summary>
        /// True only between a successful Start and the next Stop. Stop and a failed Start set the
        /// token source to null rather than cancelling it, so in practice the null check decides
        /// the result.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                return this.cancellationTokenSourceForServer != null &&
                       !this.cancellationTokenSourceForServer.IsCancellationRequested;
            }
        }

        /// <summary>
        /// The built host. It is null before the first Start and after Stop. Each Start replaces
        /// it, so this server holds at most one host at a time.
        /// </summary>
        private IHost _webHost;

        /// <summary>
        /// Restarts from scratch: Stop first disposes any previous host before a new one is built
        /// for the same address. StartAsync is waited on synchronously, so when Start returns true
        /// the host has finished starting. Any failure, such as a malformed address or a port that
        /// cannot be bound, is logged and returned as false rather than thrown.
        /// </summary>
        public bool Start()
        {
            try
            {
                Stop();

                CreateNetTcpHost();

                // Created only after the host is built, so IsRunning stays false if building
                // throws.
                this.cancellationTokenSourceForServer = new CancellationTokenSource();
                this._webHost.StartAsync(this.cancellationTokenSourceForServer.Token).GetAwaiter().GetResult();

                return true;
            }
            catch (Exception ex)
            {
                this.Logger?.Error(ex, "connection start error");
                // On failure the host built above stays in _webHost; the Stop at the top of the
                // next Start disposes it.
                this.cancellationTokenSourceForServer = null;
                return false;
            }
        }

        /// <summary>
        /// Can be called before Start or more than once: with no host it returns at once.
        /// </summary>
        public void Stop()
        {
            this.HandleException(() =>
            {
                if (this._webHost == null) return;

                // The using block disposes the host after StopAsync finishes, and still disposes
                // it if StopAsync throws.
                using (this._webHost)
                {
                    this._webHost.StopAsync().GetAwaiter().GetResult();
                }
                this.cancellationTokenSourceForServer = null;
                this._webHost = null;
            });
        }

        /// <summary>
        /// Its token is passed only to StartAsync. The shown code never cancels it and uses it
        /// mainly as the flag read by IsRunning.
        /// </summary>
        private CancellationTokenSource cancellationTokenSourceForServer;

        /// <summary>
        /// This overload passes no id and leaves the choice of target to WcfNetTcpService. The
        /// overload below names one connection.
        /// </summary>
        public void TerminateWorkflow()
        {
            WcfNetTcpService.TerminateWorkflow();
        }

        public void TerminateWorkflow(string connectedId)
        {
            WcfNetTcpService.TerminateWorkflow(connectedId);
        }

        /// <summary>
        /// Reads the last activity time that WcfNetTcpService records for the given connection id.
        /// </summary>
        public DateTime GetLastActiveTime(string connectedId)
        {
            return WcfNetTcpService.GetLastActiveTime(connectedId);
        }

        /// <summary>
        /// Asks the service to drop the subscriber entry it holds for this connection id.
        /// </summary>
        public void CleanupSubscriber(string connectedId)
        {
            WcfNetTcpService.CleanupSubscriber(connectedId);
        }

        /// <summary>
        /// Builds, but does not start, a generic host that runs Kestrel with the CoreWCF net.tcp
        /// transport. Start calls this every time, so each start uses a newly built host.
        /// </summary>
        private void CreateNetTcpHost()
        {
            // A malformed address throws UriFormatException here, and Start turns that into a
            // false result.
            var uri = new Uri(ServerAddress);
            // Transport security is off. Opening and closing time out after five seconds. The
            // buffer and message limits are raised to int.MaxValue, so messages are not rejected
            // for their size.
            var netTcpBinding = new CoreWCF.NetTcpBinding(CoreWCF.SecurityMode.None)
            {
                CloseTimeout = TimeSpan.FromSeconds(5),
                OpenTimeout = TimeSpan.FromSeconds(5),
                MaxBufferPoolSize = int.MaxValue,
                MaxBufferSize = int.MaxValue,
                MaxReceivedMessageSize = int.MaxValue
            };

            this._webHost = new HostBuilder()
                .ConfigureWebHost(configure =>
                {
                    configure.UseKestrel().UseNetTcp(IPAddress.Parse(uri.Host), uri.Port)
                    .ConfigureServices(services =>
                    {
                        // Registers the CoreWCF service model and metadata services that
                        // UseServiceModel below depends on.
                        services.AddServiceModelServices();
                        services.AddServiceModelMetadata();
                    })
                    .Configure(app =>
                    {
                        app.UseServiceModel(builder =>
                        {
                            builder.AddService<WcfNetTcpService>()
                            .AddServiceEndpoint<WcfNetTcpService, IWcfNetTcpService>(netTcpBinding, uri.PathAndQuery.TrimEnd('/') + "/" + EndpointAddress.TrimStart('/'));
                        });
                    });
                })
                .Build();
        }

        /// <summary>
        /// This relay and the ones below re-raise a static service event on this instance with the
        /// same arguments. When no one has subscribed, they do nothing.
        /// </summary>
        private void OnLogReceived(string connectedId, LogObject data)
        {
            this.LogReceivedEvent?.Invoke(connectedId, data);
        }

        private void OnReportReceived(string connectedId, ReportObject reportObject)
        {
            this.ReportReceivedEvent?.Invoke(connectedId, reportObject);
        }

        private void OnScreenshotReceived(string connectionId, string fileName)
        {
            this.OnScreenshotReceivedEvent?.Invoke(connectionId, fileName);
        }

        private void OnSendWorkflowResult(string connectionId, WorkflowResultDto dto)
        {
            OnSendWorkflowResultEvent?.Invoke(connectionId, dto);
        }

        private void OnWorkflowStateReceived(ExecutorData data)
        {
            this.WorkflowStateReceivedEvent?.Invoke(data);
        }

        #endregion

        #region Robot

        /// <summary>
        /// Events in this region carry the robot operations that clients call. Action events are
        /// one-way notifications. Func events supply the reply, and when several handlers are
        /// attached, only the last handler's result is returned.
        /// </summary>
        public event Action<string, GetMonitorInfoRequest> OnRequestMonitorInfosEvent;

        public event Action<string> OnCheckVersionEvent;

        public event Action<string, UserDto> OnAddWindowsUserEvent;

        public event Action<string, string> OnDelWindowsUserEvent;

        public event Action<string, string> OnExecutingHeartbeatEvent;

        public event Action<string, RobotConfigurationPerUserDto> OnSaveConfigurationEvent;

        public event Action<string, string> OnGetPackagesEvent;

        public event Action<string, string> OnGetPackageVersionsEvent;

        /// <summary>
        /// Request-reply. With no subscriber, the relay returns null to the service instead of a
        /// response object.
        /// </summary>
        public event Func<string, ConsoleRequest, ConsoleResult> OnClientRequestAgentEvent;

        /// <summary>
        /// The sync Func events here and below return their BaseResponse directly; the ones
        /// returning Task are awaited by their relay before the reply is passed back.
        /// </summary>
        public event Func<string, DataContractGetJobRecordsRequest, BaseResponse<List<JobRecordDto>>> OnGetJobRecordsEvent;

        public event Func<string, DataContractGetLocalPackagesRequest, BaseResponse<List<WorkflowPackageDto>>> OnGetLocalPackagesV2Event;

        public event Func<string, DataContractGetConsolePackagesRequest, Task<BaseResponse<List<WorkflowPackageDto>>>> OnGetConsolePackagesEvent;

        public event Func<string, DataContractGetConsolePackageVersionsRequest, Task<BaseResponse<List<WorkflowPackageVersionDto>>>> OnGetConsolePackageVersionsEvent;

        /// <summary>
        /// Reuses the local packages request type, but the handler returns a count instead of the
        /// list.
        /// </summary>
        public event Func<string, DataContractGetLocalPackagesRequest, BaseResponse<int>> OnGetLocalPackageCountEvent;

        public event Func<string, DataContractGetLocalPackageMaxVersionRequest, BaseResponse<string>> OnGetLocalPackageMaxVersionEvent;

        public event Func<string, DataContractImportPackageRequest, BaseResponse> OnImportLocalPackageEvent;

        public event Func<string, DataContractDeleteLocalPackageVersionRequest, BaseResponse> OnDeleteLocalPackageVersionEvent;

        public event Action<string, DataContractTelemetryLogDto> OnSendTelemetryLogEvent;

        public event Action<string, DataContractStopJobRequest> OnStopJobEvent;

        public event Action<string, DataContractPauseJobRequest> OnPauseJobEvent;

        public event Action<string, DataContractResumeJobRequest> OnResumeJobEvent;

        public event Func<string, DataContractActivateRequest, BaseResponse> OnActivateV2Event;

        public event Func<string, DataContractRobotBindConfigDto, BaseResponse> OnBindV2Event;

        /// <summary>
        /// Takes only the connection id, because unbinding carries no request body.
        /// </summary>
        public event Func<string, BaseResponse> OnUnbindV2Event;

        public event Func<string, DataContractMonitorInitRequest, Task<BaseResponse<MonitorInitDto>>> OnMonitorInitV3Event;

        public event Func<string, DataContractRunJobRequest, Task<BaseResponse<RunJobDto>>> OnRunJobV2Event;

        public event Func<string, DataContractGetJobStatusRequest, Task<BaseResponse<JobStatusDto>>> OnGetJobStatusEvent;

        /// <summary>
        /// The V2 check returns a CheckVersionDto. OnCheckVersionEvent above is one-way, and any
        /// answer to it has to be pushed back through a separate outbound call.
        /// </summary>
        public event Func<string, Task<BaseResponse<CheckVersionDto>>> OnCheckVersionV2Event;

        public event Func<string, DataContractSaveTaskSchedulerRequest, Task<BaseResponse>> OnSaveTaskSchedulerEvent;

        public event Func<string, DataContractQueryTaskSchedulerRequest, Task<BaseResponse<List<TaskSchedulerDto>>>> OnQueryTaskSchedulerEvent;

        public event Func<string, DataContractDeleteTaskSchedulerRequest, Task<BaseResponse>> OnDeleteTaskSchedulerEvent;

        public event Func<string, DataContractProxyBatchCancelJobsRequest, Task<BaseResponse<DataContractProxyBatchCancelJobsResult>>> OnProxyBatchCancelJobsEvent;

        public event Func<string, DataContractProxyQueryGlobalTaskSchedulerRequest, Task<BaseResponse<List<DataContractGlobalTaskSchedulerDto>>>> OnProxyQueryGlobalTaskSchedulerEvent;

        public event Func<string, DataContractProxyRefreshConsoleUserInfoRequest, Task<BaseResponse>> OnProxyRefreshConsoleUserInfoAsyncEvent;

        public event Func<string, DataContractProxyConsoleLogoutRequest, Task<BaseResponse>> OnProxyConsoleLogoutAsyncEvent;

        public event Func<string, DataContractProxySendConsoleOperationRequest, Task<BaseResponse<ProxyConsoleOperationDto>>> OnProxySendConsoleOperationEvent;

        public event Func<string, DataContractProxyQueryConsoleDataRequest, Task<BaseResponse<ProxyQueryConsoleDataDto>>> OnProxyQueryConsoleDataAsyncEvent;

        public event Func<string, DataContractProxyConsoleLoginRequest, Task<BaseResponse>> OnProxyConsoleLoginAsyncEvent;

        /// <summary>
        /// Synchronous, unlike the other proxy console login, logout and query events, which return
        /// tasks.
        /// </summary>
        public event Func<string, DataContractProxyConsoleThirdLoginRequest, BaseResponse> OnProxyConsoleThirdLoginEvent;

        public event Func<string, DataContractGetTaskSchedulerRequest, Task<BaseResponse<TaskSchedulerDto>>> OnGetTaskSchedulerEvent;

        public event Action<string, DataContractUpgradeRequestDto> OnUpgradeEvent;

        public event Func<string, DataContractProxyGetShortcutRequest, Task<BaseResponse<ProxyShortcutDto>>> OnGetShortcutAsyncEvent;

        public event Func<string, DataContractProxyExecuteShortcutRequest, Task<BaseResponse<RunJobDto>>> OnExecuteShortcutAsyncEvent;

        public event Func<string, DataContractProxySaveShortcutRequest, Task<BaseResponse<ProxyShortcutDto>>> OnSaveShortcutAsyncEvent;

        /// <summary>
        /// The private relays in this region pass the connection id and request to the matching
        /// event unchanged. They are attached to the service in RegisterRobotEvents.
        /// </summary>
        private void RequestMonitorInfos(string connectionId, GetMonitorInfoRequest req)
        {
            this.OnRequestMonitorInfosEvent?.Invoke(connectionId, req);
        }

        private void CheckVersion(string connectionId)
        {
            this.OnCheckVersionEvent?.Invoke(connectionId);
        }

        private void AddWindowsUser(string connectionId, UserDto user)
        {
            this.OnAddWindowsUserEvent?.Invoke(connectionId, user);
        }

        private void DelWindowsUser(string connectionId, string userName)
        {
            this.OnDelWindowsUserEvent?.Invoke(connectionId, userName);
        }

        private void ExecutingHeartbeat(string connectionId, string jobId)
        {
            this.OnExecutingHeartbeatEvent?.Invoke(connectionId, jobId);
        }

        private void SaveConfiguration(string connectionId, RobotConfigurationPerUserDto config)
        {
            this.OnSaveConfigurationEvent?.Invoke(connectionId, config);
        }

        /// <summary>
        /// Public, unlike the other relays, so other code can call it directly as well as through
        /// the service event attached in RegisterRobotEvents.
        /// </summary>
        public BaseResponse<List<JobRecordDto>> GetJobRecords(string connectionId, DataContractGetJobRecordsRequest req)
        {
            return this.OnGetJobRecordsEvent?.Invoke(connectionId, req);
        }

        private BaseResponse<List<WorkflowPackageDto>> GetLocalPackagesV2(string connectionId, DataContractGetLocalPackagesRequest req)
        {
            return this.OnGetLocalPackagesV2Event?.Invoke(connectionId, req);
        }

        /// <summary>
        /// Only the task from the last subscriber is awaited. Tasks returned by earlier subscribers
        /// still run, but their results are not used.
        /// </summary>
        private async Task<BaseResponse<List<WorkflowPackageDto>>> GetConsolePackages(string connectionId, DataContractGetConsolePackagesRequest req)
        {
            return await this.OnGetConsolePackagesEvent?.Invoke(connectionId, req);
        }

        private async Task<BaseResponse<List<WorkflowPackageVersionDto>>> GetConsolePackageVersions(string connectionId, DataContractGetConsolePackageVersionsRequest req)
        {
            return await this.OnGetConsolePackageVersionsEvent?.Invoke(connectionId, req);
        }

        private BaseResponse<int> GetLocalPackageCount(string connectionId, DataContractGetLocalPackagesRequest req)
        {
            return this.OnGetLocalPackageCountEvent?.Invoke(connectionId, req);
        }

        private BaseResponse<string> GetLocalPackageMaxVersion(string connectionId, DataContractGetLocalPackageMaxVersionRequest req)
        {
            return this.OnGetLocalPackageMaxVersionEvent?.Invoke(connectionId, req);
        }

        private BaseResponse ImportLocalPackage(string connectionId, DataContractImportPackageRequest req)
        {
            return this.OnImportLocalPackageEvent?.Invoke(connectionId, req);
        }

        private BaseResponse DeleteLocalPackageVersion(string connectionId, DataContractDeleteLocalPackageVersionRequest req)
        {
            return this.OnDeleteLocalPackageVersionEvent?.Invoke(connectionId, req);
        }

        private void SendTelemetryLog(string connectionId, DataContractTelemetryLogDto log)
        {
           this.OnSendTelemetryLogEvent?.Invoke(connectionId, log);
        }

        private void StopJob(string connectionId, DataContractStopJobRequest req)
        {
            this.OnStopJobEvent?.Invoke(connectionId, req);
        }

        private void PauseJob(string connectionId, DataContractPauseJobRequest req)
        {
            this.OnPauseJobEvent?.Invoke(connectionId, req);
        }

        private void ResumeJob(string connectionId, DataContractResumeJobRequest req)
        {
            this.OnResumeJobEvent?.Invoke(connectionId, req);
        }

        /// <summary>
        /// Called once, from the constructor. Each line attaches one static service event to a
        /// relay in this class. The order of the lines does not matter, but a service event left
        /// out here never reaches this server's subscribers.
        /// </summary>
        private void RegisterRobotEvents()
        {
            WcfNetTcpService.OnRequestMonitorInfosEvent += this.RequestMonitorInfos;

            WcfNetTcpService.OnCheckVersionEvent += this.CheckVersion;

            WcfNetTcpService.OnAddWindowsUserEvent += this.AddWindowsUser;

            WcfNetTcpService.OnDelWindowsUserEvent += this.DelWindowsUser;

            WcfNetTcpService.OnExecutingHeartbeatEvent += this.ExecutingHeartbeat;

            WcfNetTcpService.OnSaveConfigurationEvent += this.SaveConfiguration;

            WcfNetTcpService.OnProxyBatchCancelJobsEvent += this.ProxyBatchCancelJobs;

            WcfNetTcpService.OnGetJobRecordsEvent += this.GetJobRecords;

            WcfNetTcpService.OnGetLocalPackagesV2Event += GetLocalPackagesV2;

            WcfNetTcpService.OnProxyQueryGlobalTaskSchedulerEvent += this.ProxyQueryGlobalTaskScheduler;

            WcfNetTcpService.OnGetConsolePackagesEvent += GetConsolePackages;

            WcfNetTcpService.OnProxyRefreshConsoleUserInfoAsyncEvent += ProxyRefreshConsoleUserInfoAsync;

            WcfNetTcpService.OnGetConsolePackageVersionsEvent += GetConsolePackageVersions;

            WcfNetTcpService.OnProxyConsoleLogoutAsyncEvent += ProxyConsoleLogoutAsync;

            WcfNetTcpService.OnGetLocalPackageCountEvent += GetLocalPackageCount;

            WcfNetTcpService.OnProxySendConsoleOperationEvent += ProxySendConsoleOperation;

            WcfNetTcpService.OnGetLocalPackageMaxVersionEvent += GetLocalPackageMaxVersion;

            WcfNetTcpService.OnProxyQueryConsoleDataAsyncEvent += ProxyQueryConsoleDataAsync;

            WcfNetTcpService.OnImportLocalPackageEvent += this.ImportLocalPackage;

            WcfNetTcpService.OnProxyConsoleLoginAsyncEvent += ProxyConsoleLoginAsync;

            WcfNetTcpService.OnProxyConsoleThirdLoginEvent += ProxyConsoleThirdLogin;

            WcfNetTcpService.OnDeleteLocalPackageVersionEvent += this.DeleteLocalPackageVersion;

            WcfNetTcpService.OnSendTelemetryLogEvent += this.SendTelemetryLog;

            WcfNetTcpService.OnStopJobEvent += this.StopJob;

            WcfNetTcpService.OnPauseJobEvent += this.PauseJob;

            WcfNetTcpService.OnResumeJobEvent += this.ResumeJob;

            WcfNetTcpService.OnActivateV2Event += this.ActivateV2;

            WcfNetTcpService.OnBindV2Event += this.BindV2;

            WcfNetTcpService.OnUnbindV2Event += this.UnbindV2;

            WcfNetTcpService.OnMonitorInitV3Event += this.MonitorInitV3;

            WcfNetTcpService.OnRunJobV2Event += this.RunJobV2;

            WcfNetTcpService.OnGetJobStatusEvent += this.GetJobStatus;

            WcfNetTcpService.OnCheckVersionV2Event += this.CheckVersionV2;

            WcfNetTcpService.OnSaveTaskSchedulerEvent += this.SaveTaskScheduler;

            WcfNetTcpService.OnQueryTaskSchedulerEvent += this.QueryTaskScheduler;

            WcfNetTcpService.OnDeleteTaskSchedulerEvent += this.DeleteTaskScheduler;

            WcfNetTcpService.OnGetShortcutAsyncEvent += GetShortcutAsync;

            WcfNetTcpService.OnGetTaskSchedulerEvent += this.GetTaskScheduler;

            WcfNetTcpService.OnExecuteShortcutAsyncEvent += this.ExecuteShortcutAsync;

            WcfNetTcpService.OnUpgradeEvent += this.Upgrade;

            WcfNetTcpService.OnSaveShortcutAsyncEvent += this.SaveShortcutAsync;
        }

        private BaseResponse ActivateV2(string connectionId, DataContractActivateRequest req)
        {
            return this.OnActivateV2Event?.Invoke(connectionId, req);
        }

        private BaseResponse BindV2(string connectionId, DataContractRobotBindConfigDto dto)
        {
            return this.OnBindV2Event?.Invoke(connectionId, dto);
        }

        /// <summary>
        /// The subscriber receives only the connection id and decides the response on its own.
        /// </summary>
        private BaseResponse UnbindV2(string connectionId)
        {
            return this.OnUnbindV2Event?.Invoke(connectionId);
        }

        /// <summary>
        /// The async relays from here on await the subscriber's task, so the service gets the
        /// finished BaseResponse rather than a pending task.
        /// </summary>
        private async Task<BaseResponse<MonitorInitDto>> MonitorInitV3(string connectionId, DataContractMonitorInitRequest req)
        {
            return await this.OnMonitorInitV3Event?.Invoke(connectionId, req);
        }

        private async Task<BaseResponse<RunJobDto>> RunJobV2(string connectionId, DataContractRunJobRequest req)
        {
            return await this.OnRunJobV2Event?.Invoke(connectionId, req);
        }

        private async Task<BaseResponse<JobStatusDto>> GetJobStatus(string connectionId, DataContractGetJobStatusRequest req)
        {
            return await this.OnGetJobStatusEvent?.Invoke(connectionId, req);
        }

        private async Task<BaseResponse<CheckVersionDto>> CheckVersionV2(string connectionId)
        {
            return await this.OnCheckVersionV2Event?.Invoke(connectionId);
        }

        private async Task<BaseResponse> SaveTaskScheduler(string connectionId, DataContractSaveTaskSchedulerRequest req)
        {
            return await this.OnSaveTaskSchedulerEvent?.Invoke(connectionId, req);
        }

        private async Task<BaseResponse<List<TaskSchedulerDto>>> QueryTaskScheduler(string connectionId, DataContractQueryTaskSchedulerRequest req)
        {
            return await this.OnQueryTaskSchedulerEvent?.Invoke(connectionId, req);
        }

        private async Task<BaseResponse> DeleteTaskScheduler(string connectionId, DataContractDeleteTaskSchedulerRequest req)
        {
            return await this.OnDeleteTaskSchedulerEvent?.Invoke(connectionId, req);
        }

        private async Task<BaseResponse<TaskSchedulerDto>> GetTaskScheduler(string connectionId, DataContractGetTaskSchedulerRequest req)
        {
            return await this.OnGetTaskSchedulerEvent?.Invoke(connectionId, req);
        }

        /// <summary>
        /// One-way: any upgrade outcome is reported back separately through UpgradeNotify or
        /// SendUpgradeResult.
        /// </summary>
        private void Upgrade(string connectionId, DataContractUpgradeRequestDto req)
        {
            this.OnUpgradeEvent?.Invoke(connectionId, req);
        }

        private async Task<BaseResponse<RunJobDto>> ExecuteShortcutAsync(string connectionId, DataContractProxyExecuteShortcutRequest req)
        {
            return await this.OnExecuteShortcutAsyncEvent?.Invoke(connectionId, req);
        }

        private async Task<BaseResponse<ProxyShortcutDto>> SaveShortcutAsync(string connectionId, DataContractProxySaveShortcutRequest req)
        {
            return await this.OnSaveShortcutAsyncEvent?.Invoke(connectionId, req);
        }

        /// <summary>
        /// Methods from here on run from server to client: each names the target connection and
        /// hands the payload to WcfNetTcpService, which does the delivery. Nothing is validated or
        /// stored in this class.
        /// </summary>
        public void SetRobotConnectionStatus(string connectionId, Enums.RobotConnectionStatus connectionStatus)
        {
            WcfNetTcpService.SetRobotConnectionStatus(connectionId, connectionStatus);
        }

        public void SetUsers(string connectionId, List<UserDto> users)
        {
            WcfNetTcpService.SetUsers(connectionId, users);
        }

        public void SetRobotBindConfig(string connectionId, RobotBindConfigDto bindConfig)
        {
            WcfNetTcpService.SetRobotBindConfig(connectionId, bindConfig);
        }

        public void NoticeActivateFinish(string connectionId)
        {
            WcfNetTcpService.NoticeActivateFinish(connectionId);
        }

        public void SetActivateType(string connectionId, Enums.ActivateTypes activateType)
        {
            WcfNetTcpService.SetActivateType(connectionId, activateType);
        }

        public void SetRobotName(string connectionId, string name)
        {
            WcfNetTcpService.SetRobotName(connectionId, name);
        }

        public void SendPackageVersionLatestJobRecords(string connectionId, List<JobRecordDto> records)
        {
            WcfNetTcpService.SendPackageVersionLatestJobRecords(connectionId, records);
        }

        /// <summary>
        /// Pushes a job status change to the connection; it works separately from GetJobStatus,
        /// which answers a client's request.
        /// </summary>
        public void ReportJobStatus(string connectionId, ReportJobStatusDto dto)
        {
            WcfNetTcpService.ReportJobStatus(connectionId, dto);
        }

        public void SetRobotConfiguration(string connectionId, RobotConfigurationDto conf)
        {
            WcfNetTcpService.SetRobotConfiguration(connectionId, conf);
        }

        public void SetRobotVersion(string connectionId, string version)
        {
            WcfNetTcpService.SetRobotVersion(connectionId, version);
        }

        public void SendMachineCode(string connectionId, string machineCode)
        {
            WcfNetTcpService.SendMachineCode(connectionId, machineCode);
        }

        public void UpgradeNotify(string connectionId, string newVersionDownloadUrl)
        {
            WcfNetTcpService.UpgradeNotify(connectionId, newVersionDownloadUrl);
        }

        public void SendUpgradeResult(string connectionId, UpgradeDto dto)
        {
            WcfNetTcpService.SendUpgradeResult(connectionId, dto);
        }

        /// <summary>
        /// Errors go out in two forms: this method sends a message key, and HandleErrorCode sends
        /// an ErrorCodes value.
        /// </summary>
        public void HandleError(string connectionId, string errorMessageKey)
        {
            WcfNetTcpService.HandleError(connectionId, errorMessageKey);
        }

        public void HandleErrorCode(string connectionId, ErrorCodes errorCode)
        {
            WcfNetTcpService.HandleErrorCode(connectionId, errorCode);
        }

        public void SetLicenseInfo(string connectionId, LicenseInfoDto license)
        {
            WcfNetTcpService.SetLicenseInfo(connectionId, license);
        }

        public void SetRobotType(string connectionId, Enums.RobotType robotType)
        {
            WcfNetTcpService.SetRobotType(connectionId, robotType);
        }

        public void SendJobLog(string connectionId, LogObject log)
        {
            WcfNetTcpService.SendJobLog(connectionId, log);
        }

        public void SendActivateInfo(string connectionId, ActivateInfoDto dto)
        {
            WcfNetTcpService.SendActivateInfo(connectionId, dto);
        }

        /// <summary>
        /// The local scheduler variant; ProxySetNextRunTaskScheduler below sends the global one.
        /// </summary>
        public void SetNextRunTaskScheduler(string connectionId, TaskSchedulerDto req)
        {
            WcfNetTcpService.SetNextRunTaskScheduler(connectionId, req);
        }

        public void Notice(string connectionId, NoticeObject noticeObject)
        {
            WcfNetTcpService.Notice(connectionId, noticeObject);
        }

        public void NoticeJobRecordUpdated(string connectionId)
        {
            WcfNetTcpService.NoticeJobRecordUpdated(connectionId);
        }

        /// <summary>
        /// Local and console package lists each have their own refresh-key method. Each passes its
        /// string to the matching service method.
        /// </summary>
        public void SendLocalPackagesRefreshKey(string connectionId, string req)
        {
            WcfNetTcpService.SendLocalPackagesRefreshKey(connectionId, req);
        }

        public void SendConsolePackagesRefreshKey(string connectionId, string req)
        {
            WcfNetTcpService.SendConsolePackagesRefreshKey(connectionId, req);
        }

        private async Task<BaseResponse<ProxyShortcutDto>> GetShortcutAsync(string connectionId, DataContractProxyGetShortcutRequest req)
        {
            return await this.OnGetShortcutAsyncEvent?.Invoke(connectionId, req);
        }

        private async Task<BaseResponse> ProxyConsoleLoginAsync(string connectionId, DataContractProxyConsoleLoginRequest req)
        {
            return await this.OnProxyConsoleLoginAsyncEvent?.Invoke(connectionId, req);
        }

        private BaseResponse ProxyConsoleThirdLogin(string connectionId, DataContractProxyConsoleThirdLoginRequest req)
        {
            return this.OnProxyConsoleThirdLoginEvent?.Invoke(connectionId, req);
        }

        private async Task<BaseResponse<ProxyQueryConsoleDataDto>> ProxyQueryConsoleDataAsync(string connectionId, DataContractProxyQueryConsoleDataRequest req)
        {
            return await this.OnProxyQueryConsoleDataAsyncEvent?.Invoke(connectionId, req);
        }

        /// <summary>
        /// ProxySendConsoleUser and ProxySendLastConsoleUser take the same DTO type and differ only
        /// in which service method delivers it.
        /// </summary>
        public void ProxySendConsoleUser(string connectionId, ProxyConsoleUserDto req)
        {
            WcfNetTcpService.ProxySendConsoleUser(connectionId, req);
        }

        private async Task<BaseResponse<ProxyConsoleOperationDto>> ProxySendConsoleOperation(string connectionId, DataContractProxySendConsoleOperationRequest req)
        {
            return await this.OnProxySendConsoleOperationEvent?.Invoke(connectionId, req);
        }

        private async Task<BaseResponse> ProxyConsoleLogoutAsync(string connectionId, DataContractProxyConsoleLogoutRequest req)
        {
            return await this.OnProxyConsoleLogoutAsyncEvent?.Invoke(connectionId, req);
        }

        private async Task<BaseResponse> ProxyRefreshConsoleUserInfoAsync(string connectionId, DataContractProxyRefreshConsoleUserInfoRequest req)
        {
            return await this.OnProxyRefreshConsoleUserInfoAsyncEvent?.Invoke(connectionId, req);
        }

        public void ProxySendLastConsoleUser(string connectionId, ProxyConsoleUserDto req)
        {
            WcfNetTcpService.ProxySendLastConsoleUser(connectionId, req);
        }

        private async Task<BaseResponse<List<GlobalTaskSchedulerDto>>> ProxyQueryGlobalTaskScheduler(string connectionId, DataContractProxyQueryGlobalTaskSchedulerRequest req)
        {
            return await this.OnProxyQueryGlobalTaskSchedulerEvent?.Invoke(connectionId, req);
        }

        /// <summary>
        /// Global counterpart of SetNextRunTaskScheduler; it takes a GlobalTaskSchedulerDto instead
        /// of a TaskSchedulerDto.
        /// </summary>
        public void ProxySetNextRunTaskScheduler(string connectionId, GlobalTaskSchedulerDto req)
        {
            WcfNetTcpService.ProxySetNextRunTaskScheduler(connectionId, req);
        }

        /// <summary>
        /// The reply type is the alias DataContractProxyBatchCancelJobsResult, wrapped in a
        /// BaseResponse like the other proxy replies.
        /// </summary>
        private async Task<BaseResponse<DataContractProxyBatchCancelJobsResult>> ProxyBatchCancelJobs(string connectionId, DataContractProxyBatchCancelJobsRequest req)
        {
            return await this.OnProxyBatchCancelJobsEvent?.Invoke(connectionId, req);
        }

        /// <summary>
        /// Pause and resume notices use separate request types, ProxyNoticeJobPauseRequest and
        /// ProxyNoticeJobPauseResume, and separate service methods.
        /// </summary>
        public void ProxyNoticeJobPause(string connectionId, ProxyNoticeJobPauseRequest req)
        {
            WcfNetTcpService.ProxyNoticeJobPause(connectionId, req);
        }

        public void ProxyNoticeJobResume(string connectionId, ProxyNoticeJobPauseResume req)
        {
            WcfNetTcpService.ProxyNoticeJobResume(connectionId, req);
        }

        #endregion
    }
}
