/*
 * Hosts the net.tcp duplex endpoint between client processes and the host application. Most
 * incoming operations are handed straight to static events. The host attaches to those events
 * once, and they then serve every session. Outgoing messages go back through the callback channels
 * kept in the static Subscribers registry. A client must call Subscribe before anything can be
 * pushed to it. Its entry is dropped by Unsubscribe, by its channel raising Closing, by a failed
 * or closed broadcast, or by CleanupSubscriber. Pushes either target one id through the overload
 * that throws for an unknown id, or go to all subscribers while dead ones are pruned.
 */
using BraleVex.CommonLib;
using BraleVex.DataContract;
using BraleVex.DataContract.Robot;
using BraleVex.DataContract.Robot.Enums;
using CoreWCF;
using Velrirex.DataType.Console;
using Velrirex.Robot.Platform.IPCMigration.Exceptions;
using SharedResources;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using JobRecordDto = BraleVex.DataContract.Robot.JobRecordDto;
using LogObject = BraleVex.DataContract.LogObject;
using ReportObject = BraleVex.DataContract.ReportObject;
using RobotConfigurationDto = BraleVex.DataContract.Robot.RobotConfigurationDto;
using RobotConfigurationPerUserDto = BraleVex.DataContract.Robot.RobotConfigurationPerUserDto;
using UserDto = BraleVex.DataContract.Robot.UserDto;

namespace Velrirex.Robot.Platform.IPCMigration.Communication.WcfNetTcp
{
    /// <summary>
    /// PerSession with ConcurrencyMode.Multiple gives one instance per client connection, and calls
    /// on that instance may run at the same time, so all shared state is static and the registry is
    /// a ConcurrentDictionary.
    /// </summary>
    [SvcErrorHandlerBehaviour(typeof(SvcErrorHandler))]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public sealed class WcfNetTcpService : IWcfNetTcpService
    {
        /// <summary>
        /// Registry of connected clients, shared by every session because the service is
        /// per-session. Keys are always stored lower-cased, so every lookup lowers the id first.
        /// </summary>
        public static readonly ConcurrentDictionary<string, SubscribeContext> Subscribers =
            new ConcurrentDictionary<string, SubscribeContext>();

        /// <summary>
        /// A single logger for the class, used from static and instance members alike.
        /// </summary>
        private static readonly VelrirexLogger Logger = VelrirexLogger.GetLogger<WcfNetTcpService>();

        /// <summary>
        /// Most instance operations only raise one of these static events, passing the
        /// caller-supplied id and request. Because the events are static, a handler attached once
        /// receives calls from every session, and it stays referenced until it is detached.
        /// </summary>
        public static event Action<string, GetMonitorInfoRequest> OnRequestMonitorInfosEvent;
        public static event Action<string> OnCheckVersionEvent;
        /// <summary>
        /// Func events whose result is a Task let the handler finish asynchronously. The service
        /// operation awaits that task before it replies.
        /// </summary>
        public static event Func<string, ProxyConsoleLoginRequest, Task<BaseResponse>> OnProxyConsoleLoginAsyncEvent;
        /// <summary>
        /// Action-typed events return nothing to the client, but the handler still runs
        /// synchronously inside the service call, so a slow handler delays the reply.
        /// </summary>
        public static event Action<string, LogObject> LogReceivedEvent;
        public static event Action<string, ReportObject> ReportReceivedEvent;
        public static event Action<int> LogLevelSettedEvent;
        public static event Action<ExecutorData> WorkflowStateReceivedEvent;
        public static event Action<string> ClientConnectedEvent;
        public static event Action<string> ClientDisconnectedEvent;
        public static event Action<string> ClientConnectSucceedEvent;
        public static event Action<string, StepResultDto> UpdateStepResultEvent;
        /// <summary>
        /// Func-typed events supply the value the client receives, so the reply depends entirely on
        /// what the handler returns.
        /// </summary>
        public static event Func<string, ConsoleRequest, ConsoleResult> RequestConsoleAgentEvent;
        public static event Action<string, string> ScreenshotReceivedEvent;
        public static event Action<string, WorkflowResultDto> OnSendWorkflowResultEvent;

        /// <summary>
        /// Synchronous Func events block the calling session's thread until the handler returns its
        /// response.
        /// </summary>
        public static event Func<string, ProxyConsoleThirdLoginRequest, BaseResponse> OnProxyConsoleThirdLoginEvent;
        public static event Action<string, UserDto> OnAddWindowsUserEvent;
        public static event Action<string, string> OnDelWindowsUserEvent;
        public static event Action<string, string> OnExecutingHeartbeatEvent;
        public static event Action<string, RobotConfigurationPerUserDto> OnSaveConfigurationEvent;
        public static event Func<string, GetJobRecordsRequest, BaseResponse<List<JobRecordDto>>> OnGetJobRecordsEvent;
        public static event Func<string, GetLocalPackagesRequest, BaseResponse<List<WorkflowPackageDto>>> OnGetLocalPackagesV2Event;

        public static event Func<string, GetConsolePackagesRequest, Task<BaseResponse<List<WorkflowPackageDto>>>>
            OnGetConsolePackagesEvent;

        public static event
            Func<string, GetConsolePackageVersionsRequest, Task<BaseResponse<List<WorkflowPackageVersionDto>>>>
            OnGetConsolePackageVersionsEvent;

        public static event Func<string, GetLocalPackagesRequest, BaseResponse<int>> OnGetLocalPackageCountEvent;

        public static event Func<string, GetLocalPackageMaxVersionRequest, BaseResponse<string>>
            OnGetLocalPackageMaxVersionEvent;

        public static event Func<string, ImportPackageRequest, BaseResponse> OnImportLocalPackageEvent;
        public static event Func<string, DeleteLocalPackageVersionRequest, BaseResponse> OnDeleteLocalPackageVersionEvent;
        public static event Action<string, TelemetryLogDto> OnSendTelemetryLogEvent;
        public static event Action<string, StopJobRequest> OnStopJobEvent;
        public static event Action<string, PauseJobRequest> OnPauseJobEvent;
        public static event Action<string, ResumeJobRequest> OnResumeJobEvent;
        public static event Func<string, ActivateRequest, BaseResponse> OnActivateV2Event;
        public static event Func<string, RobotBindConfigDto, BaseResponse> OnBindV2Event;
        public static event Func<string, ProxyGetShortcutRequest, Task<BaseResponse<ProxyShortcutDto>>> OnGetShortcutAsyncEvent;
        public static event Func<string, BaseResponse> OnUnbindV2Event;
        public static event Func<string, MonitorInitRequest, Task<BaseResponse<MonitorInitDto>>> OnMonitorInitV3Event;
        public static event Func<string, ProxyBatchCancelJobsRequest, Task<BaseResponse<ProxyBatchCancelJobsResult>>> OnProxyBatchCancelJobsEvent;
        public static event Func<string, RunJobRequest, Task<BaseResponse<RunJobDto>>> OnRunJobV2Event;
        public static event Func<string, GetJobStatusRequest, Task<BaseResponse<JobStatusDto>>> OnGetJobStatusEvent;
        public static event Func<string, Task<BaseResponse<CheckVersionDto>>> OnCheckVersionV2Event;
        public static event Func<string, ProxyExecuteShortcutRequest, Task<BaseResponse<RunJobDto>>> OnExecuteShortcutAsyncEvent;
        public static event Func<string, SaveTaskSchedulerRequest, Task<BaseResponse>> OnSaveTaskSchedulerEvent;
        public static event Func<string, QueryTaskSchedulerRequest, Task<BaseResponse<List<TaskSchedulerDto>>>> OnQueryTaskSchedulerEvent;
        public static event Func<string, DeleteTaskSchedulerRequest, Task<BaseResponse>> OnDeleteTaskSchedulerEvent;
        public static event Func<string, GetTaskSchedulerRequest, Task<BaseResponse<TaskSchedulerDto>>> OnGetTaskSchedulerEvent;
        public static event Func<string, ProxyQueryGlobalTaskSchedulerRequest, Task<BaseResponse<List<GlobalTaskSchedulerDto>>>> OnProxyQueryGlobalTaskSchedulerEvent;
        public static event Func<string, ProxyRefreshConsoleUserInfoRequest, Task<BaseResponse>> OnProxyRefreshConsoleUserInfoAsyncEvent;
        public static event Func<string, ProxyConsoleLogoutRequest, Task<BaseResponse>> OnProxyConsoleLogoutAsyncEvent;
        public static event Func<string, ProxyConsoleOperationRequest, Task<BaseResponse<ProxyConsoleOperationDto>>> OnProxySendConsoleOperationEvent;
        public static event Action<string, UpgradeRequestDto> OnUpgradeEvent;
        public static event Func<string, ProxyQueryConsoleDataRequest, Task<BaseResponse<ProxyQueryConsoleDataDto>>> OnProxyQueryConsoleDataAsyncEvent;
        public static event Func<string, ProxySaveShortcutRequest, Task<BaseResponse<ProxyShortcutDto>>> OnSaveShortcutAsyncEvent;

        /// <summary>
        /// An empty or null id wipes the whole registry without raising ClientDisconnectedEvent. A
        /// non-empty id is removed as given, without lower-casing.
        /// </summary>
        public static void CleanupSubscriber(string subscribeId)
        {
            // Clearing does not detach the Closing handlers added by Subscribe. A later Closing on
            // one of those channels finds no matching entry and does nothing.
            if (string.IsNullOrEmpty(subscribeId))
            {
                Subscribers.Clear();
                return;
            }

            // Because Subscribe stores keys lower-cased, an id such as "Robot-A" matches nothing
            // here, while "robot-a" does. This path also raises no ClientDisconnectedEvent, unlike
            // RemoveSubscriber.
            Subscribers.TryRemove(subscribeId, out _);
        }

        /// <summary>
        ///     服务已启动
        /// </summary>
        public static void SetServerRunning()
        {
            // Uses the broadcast overload, so every subscriber is notified and any closed or
            // failing channel is removed along the way.
            TriggerCallback(callback => { callback.OnServerRunning(); });
        }

        /// <summary>
        /// Goes only to the named executor connection, and throws if that id is not registered
        /// while others are.
        /// </summary>
        public static void Resume(string executorConnectionString)
        {
            // Unlike the broadcast, the channel state is not checked first. A failure inside the
            // callback is only logged, and the entry stays registered.
            TriggerCallback(executorConnectionString, callback => { callback.Resume(); });
        }

        public static void Pause(string executorConnectionString)
        {
            // Same targeting and failure rules as Resume.
            TriggerCallback(executorConnectionString, callback => { callback.Pause(); });
        }

        /// <summary>
        /// With no id this reaches every subscriber and prunes closed channels as a side effect.
        /// </summary>
        public static void TerminateWorkflow()
        {
            TriggerCallback(callback => { callback.TerminateWorkflow(); });
        }

        public static void TerminateWorkflow(string connectedId)
        {
            // The targeted overload delivers to one client, does not prune on failure, and throws
            // when the id is unknown but other clients are connected.
            TriggerCallback(connectedId, callback => { callback.TerminateWorkflow(); });
        }

        /// <summary>
        /// Broadcasts to every subscriber. A subscriber whose channel is not Opened, or whose
        /// callback throws, is removed and ClientDisconnectedEvent is raised. One failing client
        /// never stops delivery to the rest.
        /// </summary>
        private static void TriggerCallback(Action<IWcfNetTcpCallback> callbackFactory)
        {
            // Logged before the early return, so an empty registry still shows up in the debug log
            // with a count of zero.
            Logger.Debug($"Subscribers:{Subscribers.Count} TriggerCallback Start");
            // With no subscribers there is nothing to deliver or prune, so the method returns
            // without touching the dictionary.
            if (callbackFactory == null || !Subscribers.Any())
            {
                return;
            }

            // Iterates over a snapshot, because RemoveSubscriber changes the dictionary during the
            // loop.
            Subscribers.ToList().ForEach(subscriber =>
            {
                // The as cast yields null both for a null callback and for one that is not an
                // ICommunicationObject.
                var communicationObject = subscriber.Value.Callback as ICommunicationObject;
                // Keys are already stored lower-cased, so this yields the same key.
                // RemoveSubscriber lowers it again in any case.
                var connectedId = subscriber.Key.ToLower();
                Logger.Debug($"{connectedId} TriggerCallback Start");

                // Subscribe stores only callbacks that are ICommunicationObject, so a null here
                // means the entry is unusable. It is dropped rather than retried.
                if (communicationObject == null || communicationObject.State != CommunicationState.Opened)
                {
                    // RemoveSubscriber raises ClientDisconnectedEvent for the dropped client. The
                    // loop then moves on to the next entry in the snapshot.
                    RemoveSubscriber(connectedId);
                    return;
                }

                try
                {
                    // The callback runs synchronously on the broadcasting thread, so a slow client
                    // delays delivery to the clients after it in the snapshot.
                    callbackFactory.Invoke(subscriber.Value.Callback);
                }
                catch (Exception e)
                {
                    Logger.ErrorFormat("Error Message:{0}, Inner Exception Message:{1}, Error Stack Trace:{2}",
                        e.Message, e.InnerException?.Message, e.StackTrace);
                    // A client whose callback threw is treated as gone. It is removed and
                    // ClientDisconnectedEvent is raised for it.
                    RemoveSubscriber(connectedId);
                }
            });
        }

        /// <summary>
        /// Sends to one subscriber. If nobody is subscribed, this returns silently. If others are
        /// subscribed but this id is not, it throws a VelrirexProxyException. Callers must expect
        /// both outcomes.
        /// </summary>
        private static void TriggerCallback(string connectedId, Action<IWcfNetTcpCallback> callbackFactory)
        {
            // Because this check comes before the lookup, an empty registry makes even a null
            // connectedId return here without throwing.
            if (callbackFactory == null || !Subscribers.Any())
            {
                return;
            }

            // Lower-cased so that callers may pass the id in any case. A null connectedId throws
            // here.
            if (!Subscribers.TryGetValue(connectedId.ToLower(), out var subscriber))
            {
                // For example, with only "robot-a" registered, the id "ROBOT-A" is lowered and
                // found, while "robot-b" reaches this throw. The exception carries
                // ErrorCodes.ClientNotFoundCanNotConnect.
                throw new VelrirexProxyException(ErrorCodes.ClientNotFoundCanNotConnect, null, "ConnectedId not found.");
            }

            // Unlike the broadcast, a failing callback is only logged and the subscriber stays
            // registered.
            try
            {
                // The channel state is not checked before the call, unlike in the broadcast, so
                // any exception from this call is left to the catch below.
                callbackFactory.Invoke(subscriber.Callback);
            }
            catch (Exception e)
            {
                // Swallowed after logging, so the static caller returns normally and cannot tell
                // whether the client received the message.
                Logger.ErrorFormat("Error Message:{0}, Inner Exception Message:{1}, Error Stack Trace:{2}", e.Message,
                    e.InnerException?.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Idempotent. Unknown ids are ignored, and ClientDisconnectedEvent fires only when this
        /// call actually removed the entry. Concurrent removals therefore raise it at most once.
        /// </summary>
        private static void RemoveSubscriber(string subscribeId)
        {
            // Lowering here lets Unsubscribe and the broadcast pass ids in any case and still
            // match the stored keys.
            subscribeId = subscribeId.ToLower();

            // This is only an early exit. The TryRemove result below decides whether the event
            // fires, since another thread may remove the key between the two calls.
            if (!Subscribers.ContainsKey(subscribeId))
            {
                return;
            }

            if (Subscribers.TryRemove(subscribeId, out _))
            {
                // Raised on the calling thread with the lower-cased id, after the entry is already
                // gone, so handlers no longer find it in Subscribers.
                ClientDisconnectedEvent?.Invoke(subscribeId);
            }
        }

        /// <summary>
        /// Registers the caller's duplex callback channel under the lower-cased id. Subscribing
        /// again with the same id replaces the stored channel.
        /// </summary>
        public void Subscribe(string subscribeId)
        {
            // ToLower runs first, so a null id fails here before anything is registered.
            subscribeId = subscribeId.ToLower();
            Logger.Debug($"Subscribe {subscribeId}");
            // OperationContext.Current exists only while a service operation is executing, so
            // Subscribe works only when a client calls it over the endpoint, not when host code
            // calls it directly.
            var callback = OperationContext.Current.GetCallbackChannel<IWcfNetTcpCallback>();

            // Only channels that can report their state and raise Closing are kept. Otherwise the
            // broadcast could not detect dead clients.
            if (!(callback is ICommunicationObject communicationObject))
            {
                // Returns without an error, so the client gets a normal reply but stays
                // unregistered and receives no pushes.
                return;
            }

            // The entry is registered before the Closing handler is attached, so it is already
            // visible to pushes from other threads.
            AddOrUpdateSubscribe(subscribeId, callback);
            // Detaching first keeps repeated Subscribe calls on one channel from attaching the
            // handler twice.
            communicationObject.Closing -= CommunicationObject_Closing;
            communicationObject.Closing += CommunicationObject_Closing;
        }

        /// <summary>
        /// LastActiveTime is set only when subscribing, so GetLastActiveTime reports the time of
        /// the latest Subscribe for that id.
        /// </summary>
        private void AddOrUpdateSubscribe(string subscribeId, IWcfNetTcpCallback callback)
        {
            // A new context is built on every call, so replacing an existing entry also refreshes
            // LastActiveTime.
            var subscriber = new SubscribeContext
            {
                Id = subscribeId,
                Callback = callback,
                LastActiveTime = DateTime.Now,
            };

            // TryAdd succeeds only for an id not yet present, so a repeat Subscribe with a known
            // id takes the else branch and raises no ClientConnectedEvent.
            if (Subscribers.TryAdd(subscribeId, subscriber))
            {
                // 第一次建立连接
                ClientConnectedEvent?.Invoke(subscribeId);
            }
            else
            {
                // The old channel keeps its Closing handler. When that old channel later closes,
                // its callback no longer matches this entry by reference, so the new registration
                // survives.
                Subscribers[subscribeId] = subscriber;
            }

            Logger.Verbose($"AddOrUpdateSubscribe {subscribeId},TotalCount:{Subscribers.Count}");
        }

        /// <summary>
        /// Runs when a client channel starts closing. It removes every entry whose stored callback
        /// is this same channel, matched by reference.
        /// </summary>
        private void CommunicationObject_Closing(object sender, EventArgs e)
        {
            // The sender is the channel that Subscribe attached this handler to, which is the same
            // object stored as the callback, so the reference comparison below can find its entry.
            var callback = (IWcfNetTcpCallback)sender;
            if (callback == null)
            {
                return;
            }

            // A snapshot is needed, because Unsubscribe removes entries while iterating.
            Subscribers.ToList().ForEach(ent =>
            {
                // The comparison is by reference, because == and != on interface types do not call
                // any user-defined equality.
                if (ent.Value.Callback != callback)
                {
                    return;
                }

                // Id is the lower-cased key recorded by AddOrUpdateSubscribe.
                var id = ent.Value.Id;
                // Going through Unsubscribe means RemoveSubscriber raises ClientDisconnectedEvent
                // for each entry that held this channel.
                Unsubscribe(id);
                Logger.Debug("Connection[{0}] disconnected", id);
            });
        }

        /// <summary>
        /// An empty or null id removes all subscribers, one by one, so ClientDisconnectedEvent
        /// fires for each. CleanupSubscriber with an empty id clears them silently instead.
        /// </summary>
        public void Unsubscribe(string subscribeId)
        {
            Logger.Debug("Unsubscribe:" + subscribeId);

            if (string.IsNullOrEmpty(subscribeId))
            {
                // Keys enumeration on ConcurrentDictionary tolerates removal during the loop.
                foreach (var subscriberId in Subscribers.Keys)
                {
                    // Each removal raises ClientDisconnectedEvent separately with that entry's id.
                    RemoveSubscriber(subscriberId);
                }
            }
            else
            {
                RemoveSubscriber(subscribeId);
            }
        }

        public void SendLogMessage(string connectedId, LogObject data)
        {
            // The id comes from the client and is not checked against Subscribers, so a log can
            // arrive from a caller that never subscribed.
            LogReceivedEvent?.Invoke(connectedId, data);
        }

        public void Report(string connectedId, ReportObject reportObject)
        {
            // Same forwarding rule as SendLogMessage: the id is passed through unchecked.
            ReportReceivedEvent?.Invoke(connectedId, reportObject);
        }

        public void SetLogLevel(int levelNumber)
        {
            // No id is passed along, so handlers cannot tell which client changed the level.
            LogLevelSettedEvent?.Invoke(levelNumber);
        }


        public void SendWorkflowState(ExecutorData data)
        {
            // Only the ExecutorData payload is forwarded, and any identification of the sender
            // must come from inside it.
            WorkflowStateReceivedEvent?.Invoke(data);
        }

        /// <summary>
        /// 心跳
        /// </summary>
        public string SendHeartbeat()
        {
            // Returns local time in invariant culture, so the client can parse it regardless of
            // the host locale.
            return DateTime.Now.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Acknowledges the caller over its own callback channel, and only while that channel is
        /// still Opened. Failures are logged and never reach the caller.
        /// </summary>
        public void RequestEnd()
        {
            try
            {
                // This is the current caller's own channel, taken from the operation context,
                // independent of the registry, so it works even if the caller never subscribed.
                var callback = OperationContext.Current.GetCallbackChannel<IWcfNetTcpCallback>();

                // The type pattern already fails for a null callback, so only an Opened
                // ICommunicationObject reaches the call.
                if (callback is ICommunicationObject communicationObject &&
                    communicationObject.State == CommunicationState.Opened && callback != null)
                {
                    // The confirmation is sent back over the same connection that made the
                    // request.
                    callback.ConfirmClientDone();
                }
            }
            catch (Exception e)
            {
                Logger.ErrorFormat("Error Message:{0}, Inner Exception Message:{1}, Error Stack Trace:{2}", e.Message,
                    e.InnerException?.Message, e.StackTrace);
            }
        }

        public void ClientConnectSucceed(string connectedId)
        {
            // Forwarded unchecked, like the other notifications, and independent of
            // ClientConnectedEvent, which fires from Subscribe.
            ClientConnectSucceedEvent?.Invoke(connectedId);
        }

        /// <summary>
        /// Returns null when no handler is attached.
        /// </summary>
        public ConsoleResult RequestConsoleAgent(string connectedId, ConsoleRequest request)
        {
            return RequestConsoleAgentEvent?.Invoke(connectedId, request);
        }

        public void SendScreenshot(string connectedId, string fileName)
        {
            // Only the file name string is forwarded, exactly as the client sent it.
            ScreenshotReceivedEvent?.Invoke(connectedId, fileName);
        }

        #region WcfNetTcpService v2

        public void RequestMonitorInfos(string connectionId, GetMonitorInfoRequest req)
        {
            // The v2 operations follow the same shape as the earlier ones: the connection id
            // travels as an argument and is not derived from the session.
            OnRequestMonitorInfosEvent?.Invoke(connectionId, req);
        }

        public void CheckVersion(string connectionId)
        {
            // Returns nothing to the client. CheckVersionV2 further down is the variant whose
            // reply carries a result.
            OnCheckVersionEvent?.Invoke(connectionId);
        }

        public void SendWorkflowResult(string connectionId, WorkflowResultDto dto)
        {
            OnSendWorkflowResultEvent?.Invoke(connectionId, dto);
        }

        public void AddWindowsUser(string connectionId, UserDto user)
        {
            OnAddWindowsUserEvent?.Invoke(connectionId, user);
        }

        public void DelWindowsUser(string connectionId, string userName)
        {
            OnDelWindowsUserEvent?.Invoke(connectionId, userName);
        }

        public void ExecutingHeartbeat(string connectionId, string jobId)
        {
            OnExecutingHeartbeatEvent?.Invoke(connectionId, jobId);
        }

        public void SaveConfiguration(string connectionId, RobotConfigurationPerUserDto config)
        {
            OnSaveConfigurationEvent?.Invoke(connectionId, config);
        }

        /// <summary>
        /// Synchronous request handlers return null when no handler is attached. Only one handler's
        /// result is returned, the last one in the invocation list.
        /// </summary>
        public BaseResponse<List<JobRecordDto>> GetJobRecords(string connectionId, GetJobRecordsRequest req)
        {
            return OnGetJobRecordsEvent?.Invoke(connectionId, req);
        }

        public BaseResponse<List<WorkflowPackageDto>> GetLocalPackagesV2(string connectionId,
            GetLocalPackagesRequest req)
        {
            // Same rule as GetJobRecords: null when no handler is attached, otherwise the last
            // handler's response.
            return OnGetLocalPackagesV2Event?.Invoke(connectionId, req);
        }

        /// <summary>
        /// The async handlers are awaited directly. A handler must be attached and must return a
        /// non-null task for a response to come back.
        /// </summary>
        public async Task<BaseResponse<List<WorkflowPackageDto>>> GetConsolePackages(string connectionId,
            GetConsolePackagesRequest req)
        {
            return await OnGetConsolePackagesEvent?.Invoke(connectionId, req);
        }

        public async Task<BaseResponse<List<WorkflowPackageVersionDto>>> GetConsolePackageVersions(
            string connectionId,
            GetConsolePackageVersionsRequest req)
        {
            return await OnGetConsolePackageVersionsEvent?.Invoke(connectionId, req);
        }

        public BaseResponse<int> GetLocalPackageCount(string connectionId,
            GetLocalPackagesRequest req)
        {
            // Returns null, not a zero count, when no handler is attached.
            return OnGetLocalPackageCountEvent?.Invoke(connectionId, req);
        }

        public BaseResponse<string> GetLocalPackageMaxVersion(string connectionId,
            GetLocalPackageMaxVersionRequest req)
        {
            // Null when no handler is attached, like the other synchronous request handlers.
            return OnGetLocalPackageMaxVersionEvent?.Invoke(connectionId, req);
        }

        public BaseResponse ImportLocalPackage(string connectionId, ImportPackageRequest req)
        {
            return OnImportLocalPackageEvent?.Invoke(connectionId, req);
        }

        /// <summary>
        /// The static notify methods below all push to one connection through the targeted
        /// TriggerCallback. They share its rules: silent when no client is connected, throwing when
        /// only this id is unknown, logging callback failures.
        /// </summary>
        public static void ReportJobStatus(string connectionId, ReportJobStatusDto dto)
        {
            TriggerCallback(connectionId, p => { p.ReportJobStatus(dto); });
        }

        public BaseResponse DeleteLocalPackageVersion(string connectionId, DeleteLocalPackageVersionRequest req)
        {
            // The deletion result comes only from the handler. The service itself touches no
            // package state.
            return OnDeleteLocalPackageVersionEvent?.Invoke(connectionId, req);
        }

        public void SendTelemetryLog(string connectionId, TelemetryLogDto log)
        {
            OnSendTelemetryLogEvent?.Invoke(connectionId, log);
        }

        public void StopJob(string connectionId, StopJobRequest req)
        {
            // The reply carries no outcome. Whether the job stopped can only reach the client
            // through a later push.
            OnStopJobEvent?.Invoke(connectionId, req);
        }

        public void PauseJob(string connectionId, PauseJobRequest req)
        {
            // Same fire-and-forget shape as StopJob.
            OnPauseJobEvent?.Invoke(connectionId, req);
        }

        public async Task<BaseResponse<ProxyQueryConsoleDataDto>> ProxyQueryConsoleDataAsync(string connectionId,
            ProxyQueryConsoleDataRequest req)
        {
            return await OnProxyQueryConsoleDataAsyncEvent?.Invoke(connectionId, req);
        }

        public async Task<BaseResponse> ProxyConsoleLoginAsync(string connectionId,
            ProxyConsoleLoginRequest req)
        {
            // The asynchronous login path, whose handler result is awaited before the client gets
            // its reply.
            return await OnProxyConsoleLoginAsyncEvent?.Invoke(connectionId, req);
        }

        public BaseResponse ProxyConsoleThirdLogin(string connectionId, ProxyConsoleThirdLoginRequest req)
        {
            // Runs synchronously, unlike ProxyConsoleLoginAsync, and yields null when no handler
            // is attached.
            return OnProxyConsoleThirdLoginEvent?.Invoke(connectionId, req);
        }

        public static void SetRobotConnectionStatus(string connectionId, RobotConnectionStatus connectionStatus)
        {
            // Pushed to one client through the targeted overload, so an unknown id throws when
            // other clients are connected.
            TriggerCallback(connectionId, p => { p.SetRobotConnectionStatus(connectionStatus); });
        }

        public static void SetUsers(string connectionId, List<UserDto> users)
        {
            // The list is handed to the callback as it stands, with no filtering or copying done
            // here.
            TriggerCallback(connectionId, p => { p.SetUsers(users); });
        }

        public void ResumeJob(string connectionId, ResumeJobRequest req)
        {
            // Same fire-and-forget shape as StopJob and PauseJob.
            OnResumeJobEvent?.Invoke(connectionId, req);
        }

        public void Upgrade(string connectionId, UpgradeRequestDto req)
        {
            // Fire-and-forget. Any outcome can reach the client later through SendUpgradeResult.
            OnUpgradeEvent?.Invoke(connectionId, req);
        }

        public async Task<BaseResponse<ProxyShortcutDto>> GetShortcutAsync(string connectionId,
            ProxyGetShortcutRequest req)
        {
            return await OnGetShortcutAsyncEvent?.Invoke(connectionId, req);
        }

        public async Task<BaseResponse<RunJobDto>> ExecuteShortcutAsync(string connectionId,
            ProxyExecuteShortcutRequest req)
        {
            return await OnExecuteShortcutAsyncEvent?.Invoke(connectionId, req);
        }

        public async Task<BaseResponse<ProxyShortcutDto>> SaveShortcutAsync(string connectionId,
            ProxySaveShortcutRequest req)
        {
            return await OnSaveShortcutAsyncEvent?.Invoke(connectionId, req);
        }
        public static void SetRobotBindConfig(string connectionId, RobotBindConfigDto bindConfig)
        {
            TriggerCallback(connectionId, p => { p.SetRobotBindConfig(bindConfig); });
        }

        public static void NoticeActivateFinish(string connectionId)
        {
            TriggerCallback(connectionId, p => { p.NoticeActivateFinish(); });
        }

        public static void SetActivateType(string connectionId, ActivateTypes activateType)
        {
            TriggerCallback(connectionId, p => { p.SetActivateType(activateType); });
        }

        public static void SetRobotName(string connectionId, string name)
        {
            // Like the other setters, this reaches only the named client and never changes the
            // registry.
            TriggerCallback(connectionId, p => { p.SetRobotName(name); });
        }

        public static void SendPackageVersionLatestJobRecords(string connectionId, List<JobRecordDto> records)
        {
            TriggerCallback(connectionId, p => { p.SendPackageVersionLatestJobRecords(records); });
        }

        public static void SetRobotConfiguration(string connectionId, RobotConfigurationDto conf)
        {
            TriggerCallback(connectionId, p => { p.SetRobotConfiguration(conf); });
        }

        public static void SetRobotVersion(string connectionId, string version)
        {
            TriggerCallback(connectionId, p => { p.SetRobotVersion(version); });
        }

        public static void SendMachineCode(string connectionId, string machineCode)
        {
            TriggerCallback(connectionId, p => { p.SendMachineCode(machineCode); });
        }

        public static void UpgradeNotify(string connectionId, string newVersionDownloadUrl)
        {
            // The download location string is sent exactly as given.
            TriggerCallback(connectionId, p => { p.UpgradeNotify(newVersionDownloadUrl); });
        }

        public static void SendUpgradeResult(string connectionId, UpgradeDto dto)
        {
            // Pushes the upgrade outcome to the one client named by connectionId.
            TriggerCallback(connectionId, p => { p.SendUpgradeResult(dto); });
        }

        public static void HandleError(string connectionId, string errorMessageKey)
        {
            TriggerCallback(connectionId, p => { p.HandleError(errorMessageKey); });
        }

        public static void HandleErrorCode(string connectionId, ErrorCodes errorCode)
        {
            // Sends a typed error code where HandleError sends a message key string.
            TriggerCallback(connectionId, p => { p.HandleErrorCode(errorCode); });
        }

        public static void SetLicenseInfo(string connectionId, LicenseInfoDto license)
        {
            TriggerCallback(connectionId, p => { p.SetLicenseInfo(license); });
        }

        public static void SetRobotType(string connectionId, RobotType robotType)
        {
            TriggerCallback(connectionId, p => { p.SetRobotType(robotType); });
        }

        public static void SendActivateInfo(string connectionId, ActivateInfoDto dto)
        {
            TriggerCallback(connectionId, p => { p.SendActivateInfo(dto); });
        }

        public static void SetNextRunTaskScheduler(string connectionId, TaskSchedulerDto req)
        {
            TriggerCallback(connectionId, p => { p.SetNextRunTaskScheduler(req); });
        }

        public static void Notice(string connectedId, NoticeObject noticeObject)
        {
            // Takes the id as connectedId, but the rules are the same as for the connectionId
            // pushes.
            TriggerCallback(connectedId, p => { p.Notice(noticeObject); });
        }

        public static void NoticeJobRecordUpdated(string connectedId)
        {
            TriggerCallback(connectedId, p => { p.NoticeJobRecordUpdated(); });
        }

        public static void SendLocalPackagesRefreshKey(string connectionId, string req)
        {
            TriggerCallback(connectionId, p => { p.SendLocalPackagesRefreshKey(req); });
        }

        public static void SendConsolePackagesRefreshKey(string connectionId, string req)
        {
            TriggerCallback(connectionId, p => { p.SendConsolePackagesRefreshKey(req); });
        }

        public static void ProxySendConsoleUser(string connectionId, ProxyConsoleUserDto req)
        {
            TriggerCallback(connectionId, p => { p.ProxySendConsoleUser(req); });
        }

        public void UpdateStepResult(string connectedId, StepResultDto stepResultDto)
        {
            // Forwarded with the caller's id, without checking it against the registry.
            UpdateStepResultEvent?.Invoke(connectedId, stepResultDto);
        }

        public BaseResponse ActivateV2(string connectionId, ActivateRequest req)
        {
            return OnActivateV2Event?.Invoke(connectionId, req);
        }

        public BaseResponse BindV2(string connectionId, RobotBindConfigDto dto)
        {
            // The handler's BaseResponse is returned as is, or null when no handler is attached.
            return OnBindV2Event?.Invoke(connectionId,dto);
        }

        public static void ProxySendLastConsoleUser(string connectionId, ProxyConsoleUserDto req)
        {
            TriggerCallback(connectionId, p => { p.ProxySendLastConsoleUser(req); });
        }

        public BaseResponse UnbindV2(string connectionId)
        {
            // Takes no request body, so the handler acts on the connection id alone.
            return OnUnbindV2Event?.Invoke(connectionId);
        }

        public async Task<BaseResponse<MonitorInitDto>> MonitorInitV3(string connectionId, MonitorInitRequest req)
        {
            return await OnMonitorInitV3Event?.Invoke(connectionId, req);
        }

        public async Task<BaseResponse<RunJobDto>> RunJobV2(string connectionId, RunJobRequest req)
        {
            // Awaits the handler's task, so the client's reply waits until the run request has
            // been handled.
            return await OnRunJobV2Event?.Invoke(connectionId, req);
        }

        public async Task<BaseResponse<JobStatusDto>> GetJobStatus(string connectionId, GetJobStatusRequest req)
        {
            return await OnGetJobStatusEvent?.Invoke(connectionId, req);
        }

        public async Task<BaseResponse<CheckVersionDto>> CheckVersionV2(string connectionId)
        {
            // The only input is the connection id, and the version data comes entirely from the
            // handler.
            return await OnCheckVersionV2Event?.Invoke(connectionId);
        }

        public async Task<BaseResponse> SaveTaskScheduler(string connectionId, SaveTaskSchedulerRequest req)
        {
            return await OnSaveTaskSchedulerEvent?.Invoke(connectionId, req);
        }

        public async Task<BaseResponse<List<TaskSchedulerDto>>> QueryTaskScheduler(string connectionId,
            QueryTaskSchedulerRequest req)
        {
            return await OnQueryTaskSchedulerEvent?.Invoke(connectionId, req);
        }

        public async Task<BaseResponse> DeleteTaskScheduler(string connectionId, DeleteTaskSchedulerRequest req)
        {
            return await OnDeleteTaskSchedulerEvent?.Invoke(connectionId, req);
        }

        public async Task<BaseResponse<TaskSchedulerDto>> GetTaskScheduler(string connectionId,
            GetTaskSchedulerRequest req)
        {
            return await OnGetTaskSchedulerEvent?.Invoke(connectionId, req);
        }

        public async Task<BaseResponse<ProxyConsoleOperationDto>> ProxySendConsoleOperation(string connectionId,
            ProxyConsoleOperationRequest req)
        {
            return await OnProxySendConsoleOperationEvent?.Invoke(connectionId, req);
        }

        public async Task<BaseResponse> ProxyConsoleLogoutAsync(string connectionId,
            ProxyConsoleLogoutRequest req)
        {
            return await OnProxyConsoleLogoutAsyncEvent?.Invoke(connectionId, req);
        }

        public async Task<BaseResponse> ProxyRefreshConsoleUserInfoAsync(
            string connectionId, ProxyRefreshConsoleUserInfoRequest req)
        {
            return await OnProxyRefreshConsoleUserInfoAsyncEvent?.Invoke(connectionId, req);
        }

        public async Task<BaseResponse<List<GlobalTaskSchedulerDto>>> ProxyQueryGlobalTaskScheduler(
            string connectionId, ProxyQueryGlobalTaskSchedulerRequest req)
        {
            return await OnProxyQueryGlobalTaskSchedulerEvent?.Invoke(connectionId, req);
        }

        public static void SendJobLog(string connectedId, LogObject log)
        {
            // Pushes a log to one client, the reverse direction of SendLogMessage, which receives
            // logs from clients.
            TriggerCallback(connectedId, p => { p.SendJobLog(log); });
        }

        public async Task<BaseResponse<ProxyBatchCancelJobsResult>> ProxyBatchCancelJobs(string connectionId, ProxyBatchCancelJobsRequest req)
        {
            // The batch result is whatever the handler's task yields, and it is returned
            // unchanged.
            return await OnProxyBatchCancelJobsEvent?.Invoke(connectionId, req);
        }

        public static void ProxySetNextRunTaskScheduler(string connectionId, GlobalTaskSchedulerDto req)
        {
            // Targets one client with the same throw, silence and logging rules as the other
            // pushes.
            TriggerCallback(connectionId, p => { p.ProxySetNextRunTaskScheduler(req); });
        }

        public static void ProxyNoticeJobPause(string connectionId, ProxyNoticeJobPauseRequest req)
        {
            TriggerCallback(connectionId, p => { p.ProxyNoticeJobPause(req); });
        }

        public static void ProxyNoticeJobResume(string connectionId, ProxyNoticeJobPauseResume req)
        {
            // Counterpart of ProxyNoticeJobPause, under the same targeting rules.
            TriggerCallback(connectionId, p => { p.ProxyNoticeJobResume(req); });
        }

        /// <summary>
        /// Returns DateTime.MinValue for an id that is not subscribed, so callers can treat
        /// MinValue as "never seen". The id is lower-cased before lookup.
        /// </summary>
        public static DateTime GetLastActiveTime(string connectedId)
        {
            // Checked explicitly, because ToLower below would otherwise fail with a less
            // descriptive exception.
            if (connectedId is null)
            {
                throw new ArgumentNullException(nameof(connectedId));
            }
            // For example, after Subscribe("Robot-A") the key "robot-a" is stored, and
            // GetLastActiveTime("ROBOT-A") returns the time of that Subscribe.
            if (Subscribers.TryGetValue(connectedId.ToLower(), out var sub))
            {
                return sub.LastActiveTime;
            }

            return DateTime.MinValue;
        }
        #endregion
    }
}
