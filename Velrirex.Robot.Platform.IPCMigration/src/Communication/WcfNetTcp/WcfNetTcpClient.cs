/*
 * Wraps a duplex WCF net.tcp channel to a robot service, exposing the service's operations as
 * methods and the service's callbacks as .NET events on this object. The channel is built lazily
 * by CreateSvrChannel the first time SvrObject is read, and rebuilt when it is closed or faulted.
 * Each build creates a fresh WcfNetTcpCallback whose events are routed through private handlers to
 * this class's public events, so outside subscribers stay attached across rebuilds. TryConnect
 * subscribes under _subscribeId and, on success, starts a thread-pool heartbeat loop that
 * re-subscribes every HeartbeatSec seconds. After more than MaxErrorCount consecutive failures,
 * that loop calls DisConnect and raises OnCommunicationError. WaitServerAvailable is a separate
 * probe that repeatedly opens and closes a throwaway channel until the endpoint answers or time
 * runs out.
 */
using BraleVex.CommonLib;
using BraleVex.DataContract;
using BraleVex.DataContract.Robot;
using BraleVex.DataContract.Robot.Enums;
using Velrirex.DataType.Console;
using SharedResources;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using Velrirex.Robot.Platform.IPCMigration.Adapter.Robot;

namespace Velrirex.Robot.Platform.IPCMigration.Communication.WcfNetTcp
{
    public sealed class WcfNetTcpClient : WcfNetTcpBase, IServiceApis, IMonitorCallback
    {
        /// <summary>
        /// Static, so channel creation and TryConnect's subscribe step are serialized across every
        /// instance of this class in the process, not just within one client.
        /// </summary>
        private static readonly object SyncRoot = new object();
        /// <summary>
        /// Identity this client registers with Subscribe and Unsubscribe, and also passes to the
        /// per-client calls such as SendLogMessage, Report and UpdateStepResult. Most service
        /// methods further down take a caller-supplied connectionId instead.
        /// </summary>
        private readonly string _subscribeId;

        /// <summary>
        /// 心跳间隔 单位秒
        /// </summary>
        public readonly int HeartbeatSec;
        /// <summary>
        /// Number of consecutive heartbeat failures tolerated. The check is "greater than", so with
        /// a value of 3, failures 1 to 3 keep retrying and the fourth triggers DisConnect.
        /// </summary>
        public readonly int MaxErrorCount;

        /// <summary>
        /// Endpoint address used both for the long-lived channel and for the throwaway probe
        /// channels in WaitServerAvailable.
        /// </summary>
        public readonly string ServiceAddress;

        /// <summary>
        /// Keeps the heartbeat loop running. TryConnect sets it to the subscribe result, and
        /// DisConnect clears it, which ends the loop at its next check.
        /// </summary>
        private bool _enable;
        /// <summary>
        /// Count of consecutive heartbeat failures. It is a long so Interlocked.Increment, Read and
        /// Exchange can be used on it from the heartbeat thread. It is reset to 0 by TryConnect,
        /// DisConnect and each successful heartbeat.
        /// </summary>
        private long _errorCounter;

        /// <summary>
        /// Kept in a field so the same context is handed to both the factory and CreateChannel. It
        /// is replaced on every rebuild.
        /// </summary>
        private InstanceContext _instanceContext;
        /// <summary>
        /// Null until SvrObject or TryConnect first forces creation. It can stay null if
        /// CreateSvrChannel fails, because that method swallows its exception.
        /// </summary>
        private IWcfNetTcpService _proxy;

        /// <summary>
        /// Only stores settings. No channel is created and no connection is made until SvrObject is
        /// read or TryConnect is called.
        /// </summary>
        public WcfNetTcpClient(string serviceAddress, string subscribeId, int maxErrorCount, int heartbeatSec) : base(VelrirexLogger.GetLogger<WcfNetTcpClient>())
        {
            ServiceAddress = serviceAddress;
            MaxErrorCount = maxErrorCount;
            HeartbeatSec = heartbeatSec;
            _enable = false;
            _subscribeId = subscribeId;
        }

        /// <summary>
        /// The service proxy cast to its WCF lifecycle interface. It is null while _proxy is null,
        /// so callers use ?. or risk a NullReferenceException.
        /// </summary>
        private ICommunicationObject Communication => _proxy as ICommunicationObject;

        /// <summary>
        /// False both when no proxy exists and when the proxy is Created, Opening, Closing, Closed
        /// or Faulted. A freshly created channel reads false until its first call opens it.
        /// </summary>
        public bool IsConnected => Communication?.State == CommunicationState.Opened;

        /// <summary>
        /// Double-checked lazy creation: the outer null test avoids locking on every call, and the
        /// inner test stops two threads from both building a channel. It can still return null if
        /// creation threw. In that case the caller's next member access throws a
        /// NullReferenceException.
        /// </summary>
        private IWcfNetTcpService SvrObject
        {
            get
            {
                if (_proxy == null)
                {
                    lock (SyncRoot)
                    {
                        if (_proxy == null) CreateSvrChannel();
                    }
                }

                return _proxy;
            }
        }

        /// <summary>
        /// One of the private relays subscribed on each new callback object. It re-raises the
        /// public event, so consumers only ever subscribe to this client.
        /// </summary>
        private void WcfNetTcpCallback_OnServerRunning()
        {
            OnServerRunning?.Invoke();
        }

        /// <summary>
        /// Builds a new callback, context, factory and channel, and replaces _proxy. It is called
        /// lazily from SvrObject, from TryConnect when the channel is closed or faulted, and from
        /// the heartbeat loop. It does not close or abort the previous channel itself.
        /// </summary>
        private void CreateSvrChannel()
        {
            try
            {
                // A new callback is created per channel, so events arriving on an old channel's
                // callback still reach the same relays on this client.
                var callback = new WcfNetTcpCallback();

                callback.ServerRunningCallbackEvent += WcfNetTcpCallback_OnServerRunning;
                callback.ResumeCallbackEvent += ResumeEvent; ;
                callback.PauseCallbackEvent += PauseEvent;
                callback.TerminateWorkflowCallbackEvent += TerminateWorkflowEvent;
                callback.ConfirmClientDoneEvent += ConfirmClientDoneEvent;
                //Register upstream callback functions
                RegisterRobotEvents(callback);

                _instanceContext = new InstanceContext(callback);
                // Message, buffer and pool limits are raised to int.MaxValue, above WCF's default
                // 64 KB received-message limit, so large replies such as package or job-record
                // lists are not rejected. Transport security is set to None.
                var duplexChannelFactory = new DuplexChannelFactory<IWcfNetTcpService>(
                    _instanceContext,
                    new NetTcpBinding(SecurityMode.None)
                    {
                        MaxBufferPoolSize = int.MaxValue,
                        MaxBufferSize = int.MaxValue,
                        MaxReceivedMessageSize = int.MaxValue
                    },
                    ServiceAddress);

                // The channel is only created here, not opened. WCF opens it implicitly on the
                // first operation call, usually the Subscribe in TryConnect or the heartbeat.
                _proxy = duplexChannelFactory.CreateChannel(_instanceContext);
            }
            catch (Exception e)
            {
                // Failures are logged and swallowed, leaving _proxy at its previous value or null.
                // Callers find out only when the next service call fails.
                Logger.ErrorFormat("Error Message:{0}, Inner Exception Message:{1}, Error Stack Trace:{2}",
                    e.Message, e.InnerException?.Message, e.StackTrace);
            }
        }
        /// <summary>
        /// These four relays, like WcfNetTcpCallback_OnServerRunning, forward a callback from the
        /// service to the matching public event. The null-conditional invoke makes them no-ops when
        /// nobody has subscribed.
        /// </summary>
        private void ConfirmClientDoneEvent()
        {
            OnConfirmClientDoneEvent?.Invoke();
        }

        private void TerminateWorkflowEvent()
        {
            OnTerminateWorkflow?.Invoke();
        }

        private void ResumeEvent()
        {
            OnResumeEvent?.Invoke();
        }

        private void PauseEvent()
        {
            OnPauseEvent?.Invoke();
        }

        /// <summary>
        /// The lifecycle events below are raised from inside the WCF callback dispatch, so handlers
        /// run on whatever thread WCF delivers the callback on.
        /// </summary>
        public event Action OnServerRunning;

        public event Action OnTerminateWorkflow;

        public event Action OnResumeEvent;

        public event Action OnPauseEvent;

        /// <summary>
        /// 当用于连接的服务端不可见时触发
        /// </summary>
        public event Action OnCommunicationError;

        public event Action OnConfirmClientDoneEvent;

        /// <summary>
        /// Sends one log entry tagged with _subscribeId through HandleException. HandleException
        /// also receives a second delegate that writes data.Content to the local logger with a "log
        /// sending error" message.
        /// </summary>
        public void SendLogMessage(LogObject data)
        {
            HandleException(() =>
            {
                SvrObject.SendLogMessage(_subscribeId, data);
            }, () =>
            {
                Logger.Info("log sending error and the missing log is:\n{0}", data.Content);
            });
        }

        /// <summary>
        /// Sends a report tagged with _subscribeId, wrapped in HandleException.
        /// </summary>
        public void Report(ReportObject reportObject)
        {
            HandleException(() =>
            {
                SvrObject.Report(_subscribeId, reportObject);
            });
        }

        /// <summary>
        /// Unlike its neighbours, this call is not wrapped in HandleException. Any exception from
        /// the channel, or a NullReferenceException when no proxy exists, propagates to the caller.
        /// </summary>
        public ConsoleResult RequestConsoleAgent(ConsoleRequest request)
        {
            return SvrObject.RequestConsoleAgent(_subscribeId, request);
        }

        /// <summary>
        /// Only the file name string crosses the channel, together with _subscribeId.
        /// </summary>
        public void SendScreenshot(string fileName)
        {
            HandleException(() =>
            {
                SvrObject.SendScreenshot(_subscribeId, fileName);
            });
        }

        /// <summary>
        /// Not wrapped in HandleException, so channel failures surface to the caller rather than
        /// being handled here.
        /// </summary>
        public void SendWorkflowResult(WorkflowResultDto dto)
        {
            SvrObject.SendWorkflowResult(_subscribeId, dto);
        }

        /// <summary>
        /// Passes only the level number. No subscribe id is sent with it.
        /// </summary>
        public void SetLogLevel(int levelNumber)
        {
            HandleException(() =>
            {
                SvrObject.SetLogLevel(levelNumber);
            });
        }

        /// <summary>
        /// Wrapped in HandleException and sends no client identity.
        /// </summary>
        public void RequestEnd()
        {
            HandleException(() =>
            {
                SvrObject.RequestEnd();
            });
        }

        /// <summary>
        /// Sends executor state without _subscribeId. Identity, if any, must be carried inside
        /// data.
        /// </summary>
        public void SendWorkflowState(ExecutorData data)
        {
            HandleException(() =>
            {
                SvrObject.SendWorkflowState(data);
            });
        }

        /// <summary>
        /// Uses the caller's connectedId rather than _subscribeId. If the service call throws, the
        /// second debug line is skipped, so a log with only "Start" marks a failed attempt.
        /// </summary>
        public void SetConnectSucceed(string connectedId)
        {
            HandleException(() =>
            {
                Logger.Debug("Client " + connectedId + " SetConnect Start");
                SvrObject.ClientConnectSucceed(connectedId);
                Logger.Debug("Client " + connectedId + " SetConnect Succeed");
            });
        }

        public void UpdateStepResult(StepResultDto stepResult)
        {
            HandleException(() =>
            {
                SvrObject.UpdateStepResult(_subscribeId, stepResult);
            });
        }

        /// <summary>
        /// Unsubscribes, aborts the channel and stops the heartbeat loop by clearing _enable;
        /// inside HandleException, and the abort, the flag and the counter reset still run if
        /// Unsubscribe throws.
        /// </summary>
        public void DisConnect()
        {
            HandleException(() =>
            {
                try
                {
                    // Reading SvrObject creates a channel if none exists yet, so ?. only skips the
                    // call when that creation failed. The finally block then aborts whatever
                    // channel is present.
                    SvrObject?.Unsubscribe(_subscribeId);
                }
                finally
                {
                    Communication?.Abort();
                    _enable = false;
                    Interlocked.Exchange(ref _errorCounter, 0);
                }
            });
        }


        /// <summary>
        /// Subscribes this client and, on success, starts the heartbeat loop and sets _enable. It
        /// returns false instead of throwing on any failure, and leaves _enable false.
        /// </summary>
        public bool TryConnect()
        {
            // Lets the finally block know which return path was taken, so the heartbeat is started
            // only after a successful subscribe.
            bool success = false;
            try
            {
                lock (SyncRoot)
                {
                    // Each connect attempt starts the failure count afresh, so earlier heartbeat
                    // failures do not carry over.
                    _errorCounter = 0;
                    // The channel is rebuilt only when it is Closed or Faulted. When _proxy is
                    // null, both comparisons see a null State and are false, and SvrObject on the
                    // next line creates the channel lazily instead.
                    if (Communication?.State == CommunicationState.Closed || Communication?.State == CommunicationState.Faulted)
                        CreateSvrChannel();
                    // First real call on a new channel, so it also triggers WCF's implicit open.
                    // If the server is down, the exception lands in the catch below.
                    SvrObject.Subscribe(_subscribeId);
                }

                success = true;
                return true;
            }
            catch (Exception e)
            {
                Logger.ErrorFormat("Error Message:{0}, Inner Exception Message:{1}, Error Stack Trace:{2}",
                    e.Message, e.InnerException?.Message, e.StackTrace);
                success = false;
                return false;
            }
            finally
            {
                // Runs on both return paths. A new heartbeat work item is queued only on success,
                // and _enable ends up mirroring the result.
                if (success) HeartbeatCheck();
                _enable = success;
            }
        }

        /// <summary>
        /// Queues a background loop that uses Subscribe as a heartbeat every HeartbeatSec seconds.
        /// It recovers faulted channels and gives up after too many consecutive failures.
        /// </summary>
        private void HeartbeatCheck()
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                // Re-checked once per cycle, so clearing _enable stops the loop after at most one
                // more sleep.
                while (_enable)
                {
                    // Sleeps before the first check. With HeartbeatSec 10, the first heartbeat
                    // happens about 10 s after TryConnect succeeds.
                    Thread.Sleep(TimeSpan.FromSeconds(HeartbeatSec));
                    // If _proxy is null, Communication is null and reading State throws. That
                    // lands in the catch below, which rebuilds the channel.
                    try
                    {

                        //after ServerOfflineException was cached,ICommunication State was fault, recreate the channel and send subscribe command  
                        if (Communication.State == CommunicationState.Faulted)
                        {
                            // A faulted WCF channel cannot be reused, so it is aborted and
                            // replaced before the heartbeat subscribe is sent.
                            Communication.Abort();
                            CreateSvrChannel();
                        }


                        // Re-subscribing doubles as the heartbeat. A success proves the server is
                        // reachable, and the failure count is cleared.
                        SvrObject.Subscribe(_subscribeId);
                        Interlocked.Exchange(ref _errorCounter, 0);
                    }
                    catch
                    {
                        try
                        {
                            //If a service communication exception occurs after the channel has been opened, 
                            //recreateSvrChannel may fail. The catch block already will not have the ServerOfflineException, but a new unconsidered exception will occur
                            CreateSvrChannel();

                            // CreateSvrChannel swallows its own errors, so the count still
                            // increases even when the rebuild fails. With MaxErrorCount 3 and
                            // HeartbeatSec 10, giving up takes about four cycles, roughly 40 s
                            // plus call timeouts.
                            Interlocked.Increment(ref _errorCounter);
                            if (Interlocked.Read(in _errorCounter) > MaxErrorCount)
                            {
                                // Stops the loop state and resets the count before consumers are
                                // told through OnCommunicationError.
                                DisConnect();
                                OnCommunicationError?.Invoke();
                                // Leaves the loop at once rather than waiting for the next _enable
                                // check.
                                break;
                            }
                        }
                        catch (Exception e)
                        {
                            // Errors raised while handling a failure are logged only, and the loop
                            // keeps running while _enable is true.
                            Logger.Error(e, "heartbeat error catch failed");
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Polls the endpoint until a probe channel opens, returning true. It returns false once
        /// the elapsed time reaches timeoutByMilliseconds. Only EndpointNotFoundException is
        /// retried, and any other exception propagates. Both a timeout of 0 and a negative timeout
        /// give a single attempt.
        /// </summary>
        public bool WaitServerAvailable(long timeoutByMilliseconds)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            do
            {
                try
                {
                    // Probe objects are separate from _proxy and use a default-sized binding, so
                    // probing never disturbs the live channel or its callbacks.
                    var dummyCallback = new WcfNetTcpCallback();
                    var context = new InstanceContext(dummyCallback);
                    var binding = new NetTcpBinding(SecurityMode.None);
                    var duplexChannelFactory = new DuplexChannelFactory<IWcfNetTcpService>(context, binding, ServiceAddress);
                    ICommunicationObject communicationObject = (ICommunicationObject)duplexChannelFactory.CreateChannel(new InstanceContext(new WcfNetTcpCallback()));
                    // An explicit Open forces the TCP connect so reachability is tested. The
                    // immediate Close releases the connection again.
                    communicationObject.Open();
                    communicationObject.Close();
                    stopwatch.Stop();
                    Logger.Debug($"Waiting Robot Service available used milliseconds:{stopwatch.ElapsedMilliseconds}");
                    return true;
                }
                catch (EndpointNotFoundException)
                {
                    // An unreachable endpoint is the expected "not up yet" case and is retried.
                    Logger.Debug("Waiting Robot Service...");
                }

                // A timeout of 0 means "try once": the loop exits before the sleep.
                if (timeoutByMilliseconds == 0)
                    break;

                // Retries about every 500 ms plus attempt time. With timeoutByMilliseconds 2000,
                // there are about four attempts before elapsed time reaches 2000 and the loop
                // ends.
                Thread.Sleep(500);
            } while (stopwatch.ElapsedMilliseconds < timeoutByMilliseconds);

            stopwatch.Stop();
            // Reached only after the timeout elapses or the single attempt for 0 fails.
            Logger.Warning($"Waiting Robot Service fails, used milliseconds:{stopwatch.ElapsedMilliseconds}");
            return false;
        }

        /// <summary>
        /// Public notification events raised by the relays registered in RegisterRobotEvents. They
        /// live on this client so they survive channel rebuilds.
        /// </summary>
        public event Action<RobotConnectionStatus> OnSetRobotConnectionStatusEvent;
        public event Action<List<UserDto>> OnSetUsersEvent;
        public event Action<GlobalTaskSchedulerDto> OnProxySetNextRunTaskSchedulerEvent;
        public event Action<RobotBindConfigDto> OnSetRobotBindConfigEvent;
        public event Action OnNoticeActivateFinishEvent;
        public event Action<ActivateTypes> OnSetActivateTypeEvent;
        public event Action<string> OnSetRobotNameEvent;
        public event Action<List<JobRecordDto>> OnSendPackageVersionLatestJobRecordsEvent;
        public event Action<ReportJobStatusDto> OnReportJobStatusEvent;

        public event Action<ProxyNoticeJobPauseRequest> OnProxyNoticeJobPauseEvent;

        public event Action<ProxyNoticeJobPauseResume> OnProxyNoticeJobResumeEvent;

        public event Action<RobotConfigurationDto> OnSetRobotConfigurationEvent;
        public event Action<ProxyConsoleUserDto> OnProxySendLastConsoleUserEvent;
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
        public event Action OnJobRecordUpdateReceivedEvent;
        public event Action<string> OnSendLocalPackagesRefreshKeyEvent;
        public event Action<string> OnSendConsolePackagesRefreshKeyEvent;
        public event Action<ProxyConsoleUserDto> OnProxySendConsoleUserEvent;

        /// <summary>
        /// Takes the caller's connectionId rather than _subscribeId. It is not wrapped in
        /// HandleException, so failures propagate.
        /// </summary>
        public void RequestMonitorInfos(string connectionId, GetMonitorInfoRequest req)
        {
            SvrObject.RequestMonitorInfos(connectionId, req);
        }

        public void CheckVersion(string connectionId)
        {
            SvrObject.CheckVersion(connectionId);
        }

        /// <summary>
        /// Connects each service notification on the new callback to its relay here. It must be
        /// called for every new callback, which CreateSvrChannel does, or those notifications are
        /// lost after a rebuild.
        /// </summary>
        private void RegisterRobotEvents(WcfNetTcpCallback callback)
        {
            callback.OnSetRobotConnectionStatusEvent += SetRobotConnectionStatus;
            callback.OnSetUsersEvent += SetUsers;
            callback.OnProxySetNextRunTaskSchedulerEvent += ProxySetNextRunTaskScheduler;
            callback.OnSetRobotBindConfigEvent += SetRobotBindConfig;
            callback.OnNoticeActivateFinishEvent += NoticeActivateFinish;
            callback.OnSetActivateTypeEvent += SetActivateType;
            callback.OnSetRobotNameEvent += SetRobotName;
            callback.OnSendPackageVersionLatestJobRecordsEvent += SendPackageVersionLatestJobRecords;
            callback.OnReportJobStatusEvent += ReportJobStatus;
            callback.OnProxySendLastConsoleUserEvent += ProxySendLastConsoleUser;
            callback.OnSetRobotConfigurationEvent += SetRobotConfiguration;
            callback.OnSetRobotVersionEvent += SetRobotVersion;
            callback.OnSendMachineCodeEvent += SendMachineCode;
            callback.OnUpgradeNotifyEvent += UpgradeNotify;
            callback.OnSendUpgradeResultEvent += SendUpgradeResult;
            callback.OnHandleErrorEvent += HandleError;
            callback.OnHandleErrorCodeEvent += HandleErrorCode;
            callback.OnSetLicenseInfoEvent += SetLicenseInfo;
            callback.OnSetRobotTypeEvent += SetRobotType;
            callback.OnSendJobLogEvent += SendJobLog;
            // The callback's event name lacks the Event suffix, but it still feeds
            // OnSendActivateInfoEvent through SendActivateInfo.
            callback.OnSendActivateInfo += SendActivateInfo;
            callback.OnSetNextRunTaskSchedulerEvent += SetNextRunTaskScheduler;
            // The callback's OnNoticedEvent is relayed to the public OnNoticeReceivedEvent, so the
            // two names differ.
            callback.OnNoticedEvent += OnNoticedEventReceived;
            callback.OnJobRecordUpdateReceivedEvent += OnJobRecordUpdateReceived;
            callback.OnSendLocalPackagesRefreshKeyEvent += SendLocalPackagesRefreshKey;
            callback.OnSendConsolePackagesRefreshKeyEvent += SendConsolePackagesRefreshKey;
            callback.OnProxySendConsoleUserEvent += ProxySendConsoleUser;
            callback.OnProxyNoticeJobResumeEvent += ProxyNoticeJobResume;
            callback.OnProxyNoticeJobPauseEvent += ProxyNoticeJobPause;
        }

        /// <summary>
        /// Each relay from here on passes its argument unchanged to the same-named public event,
        /// and does nothing when there are no subscribers.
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

        private void UpgradeNotify(string newVersionDownloadUrl)
        {
            OnUpgradeNotifyEvent?.Invoke(newVersionDownloadUrl);
        }

        private void SendUpgradeResult(UpgradeDto dto)
        {
            OnSendUpgradeResultEvent?.Invoke(dto);
        }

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

        private void SendActivateInfo(ActivateInfoDto dto)
        {
            OnSendActivateInfoEvent?.Invoke(dto);
        }

        private void SetNextRunTaskScheduler(TaskSchedulerDto req)
        {
            OnSetNextRunTaskSchedulerEvent?.Invoke(req);
        }

        private void OnNoticedEventReceived(NoticeObject noticeObject)
        {
            OnNoticeReceivedEvent?.Invoke(noticeObject);
        }

        private void OnJobRecordUpdateReceived()
        {
            OnJobRecordUpdateReceivedEvent?.Invoke();
        }

        private void SendLocalPackagesRefreshKey(string req)
        {
            OnSendLocalPackagesRefreshKeyEvent?.Invoke(req);
        }

        private void SendConsolePackagesRefreshKey(string req)
        {
            OnSendConsolePackagesRefreshKeyEvent?.Invoke(req);
        }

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

        private void ProxyNoticeJobPause(ProxyNoticeJobPauseRequest req)
        {
            OnProxyNoticeJobPauseEvent?.Invoke(req);
        }
        private void ProxyNoticeJobResume(ProxyNoticeJobPauseResume req)
        {
            OnProxyNoticeJobResumeEvent?.Invoke(req);
        }

        /// <summary>
        /// From here on, the service operations forward the caller's connectionId and request
        /// straight to SvrObject without HandleException. Exceptions and server faults reach the
        /// caller, and a null proxy gives a NullReferenceException.
        /// </summary>
        public void SaveConfiguration(string connectionId, RobotConfigurationPerUserDto config)
        {
            SvrObject.SaveConfiguration(connectionId, config);
        }

        public BaseResponse<List<JobRecordDto>> GetJobRecords(string connectionId, GetJobRecordsRequest req)
        {
            return SvrObject.GetJobRecords(connectionId, req);
        }

        public void AddWindowsUser(string connectionId, UserDto user)
        {
            SvrObject.AddWindowsUser(connectionId, user);
        }

        public void DelWindowsUser(string connectionId, string userName)
        {
            SvrObject.DelWindowsUser(connectionId, userName);
        }

        public void ExecutingHeartbeat(string connectionId, string jobId)
        {
            SvrObject.ExecutingHeartbeat(connectionId, jobId);
        }

        public BaseResponse<List<WorkflowPackageDto>> GetLocalPackagesV2(string connectionId, GetLocalPackagesRequest req)
        {
            return SvrObject.GetLocalPackagesV2(connectionId, req);
        }
        /// <summary>
        /// Awaits the service's task, so a channel or server failure surfaces when the caller
        /// awaits this method, not when it calls it.
        /// </summary>
        public async Task<BaseResponse<List<WorkflowPackageDto>>> GetConsolePackages(string connectionId, GetConsolePackagesRequest req)
        {
            return await SvrObject.GetConsolePackages(connectionId, req);
        }

        public async Task<BaseResponse<List<WorkflowPackageVersionDto>>> GetConsolePackageVersions(string connectionId, GetConsolePackageVersionsRequest req)
        {
            return await SvrObject.GetConsolePackageVersions(connectionId, req);
        }

        public BaseResponse<int> GetLocalPackageCount(string connectionId, GetLocalPackagesRequest req)
        {
            return SvrObject.GetLocalPackageCount(connectionId, req);
        }

        public BaseResponse<string> GetLocalPackageMaxVersion(string connectionId, GetLocalPackageMaxVersionRequest req)
        {
            return SvrObject.GetLocalPackageMaxVersion(connectionId, req);
        }

        public BaseResponse ImportLocalPackage(string connectionId, ImportPackageRequest req)
        {
            return SvrObject.ImportLocalPackage(connectionId, req);
        }

        public BaseResponse DeleteLocalPackageVersion(string connectionId, DeleteLocalPackageVersionRequest req)
        {
            return SvrObject.DeleteLocalPackageVersion(connectionId, req);
        }

        public void SendTelemetryLog(string connectionId, TelemetryLogDto log)
        {
            SvrObject.SendTelemetryLog(connectionId, log);
        }

        /// <summary>
        /// Stop, Pause and Resume return nothing. Any outcome the service reports back arrives
        /// through callbacks such as OnReportJobStatusEvent rather than a return value.
        /// </summary>
        public void StopJob(string connectionId, StopJobRequest req)
        {
            SvrObject.StopJob(connectionId, req);
        }
        
        public void PauseJob(string connectionId, PauseJobRequest req)
        {
            SvrObject.PauseJob(connectionId, req);
        }

        public void ResumeJob(string connectionId, ResumeJobRequest req)
        {
            SvrObject.ResumeJob(connectionId, req);
        }

        /// <summary>
        /// Synchronous operations that return a BaseResponse. The caller must inspect the response
        /// for the service's result, since only transport failures throw.
        /// </summary>
        public BaseResponse ActivateV2(string connectionId, ActivateRequest req)
        {
            return SvrObject.ActivateV2(connectionId, req);
        }
        public BaseResponse BindV2(string connectionId, RobotBindConfigDto dto)
        {
            return SvrObject.BindV2(connectionId, dto);
        }

        public BaseResponse UnbindV2(string connectionId)
        {
            return SvrObject.UnbindV2(connectionId);
        }
        /// <summary>
        /// Async operations that await the service call and return its BaseResponse as-is, with no
        /// retry or reconnect attempted here.
        /// </summary>
        public async Task<BaseResponse<MonitorInitDto>> MonitorInitV3(string connectionId, MonitorInitRequest req)
        {
            return await SvrObject.MonitorInitV3(connectionId, req);
        }
        public async Task<BaseResponse<RunJobDto>> RunJobV2(string connectionId, RunJobRequest req)
        {
            return await SvrObject.RunJobV2(connectionId, req);
        }

        public async Task<BaseResponse<JobStatusDto>> GetJobStatus(string connectionId, GetJobStatusRequest req)
        {
            return await SvrObject.GetJobStatus(connectionId, req);
        }

        public async Task<BaseResponse<CheckVersionDto>> CheckVersionV2(string connectionId)
        {
            return await SvrObject.CheckVersionV2(connectionId);
        }

        public async Task<BaseResponse> SaveTaskScheduler(string connectionId, SaveTaskSchedulerRequest req)
        {
            return await SvrObject.SaveTaskScheduler(connectionId, req);
        }

        public async Task<BaseResponse<ProxyBatchCancelJobsResult>> ProxyBatchCancelJobs(string connectionId,
            ProxyBatchCancelJobsRequest req)
        {
            return await SvrObject.ProxyBatchCancelJobs(connectionId, req);
        }

        public async Task<BaseResponse<List<TaskSchedulerDto>>> QueryTaskScheduler(string connectionId, QueryTaskSchedulerRequest req)
        {
            return await SvrObject.QueryTaskScheduler(connectionId, req);
        }

        public async Task<BaseResponse> DeleteTaskScheduler(string connectionId, DeleteTaskSchedulerRequest req)
        {
            return await SvrObject.DeleteTaskScheduler(connectionId, req);
        }

        public async Task<BaseResponse<List<GlobalTaskSchedulerDto>>> ProxyQueryGlobalTaskScheduler(string connectionId,
            ProxyQueryGlobalTaskSchedulerRequest req)
        {
            return await SvrObject.ProxyQueryGlobalTaskScheduler(connectionId, req);
        }

        public async Task<BaseResponse> ProxyRefreshConsoleUserInfoAsync(string connectionId, ProxyRefreshConsoleUserInfoRequest req)
        {
            return await SvrObject.ProxyRefreshConsoleUserInfoAsync(connectionId, req);
        }

        public async Task<BaseResponse> ProxyConsoleLogoutAsync(string connectionId, ProxyConsoleLogoutRequest req)
        {
            return await SvrObject.ProxyConsoleLogoutAsync(connectionId, req);
        }

        public async Task<BaseResponse<ProxyConsoleOperationDto>> ProxySendConsoleOperation(
            string connectionId, ProxyConsoleOperationRequest req)
        {
            return await SvrObject.ProxySendConsoleOperation(connectionId, req);
        }

        public async Task<BaseResponse<ProxyQueryConsoleDataDto>> ProxyQueryConsoleDataAsync(
            string connectionId, ProxyQueryConsoleDataRequest req)
        {
            return await SvrObject.ProxyQueryConsoleDataAsync(connectionId, req);
        }

        public async Task<BaseResponse> ProxyConsoleLoginAsync(string connectionId, ProxyConsoleLoginRequest req)
        {
            return await SvrObject.ProxyConsoleLoginAsync(connectionId, req);
        }

        /// <summary>
        /// Unlike the other console login calls around it, this one is synchronous and blocks the
        /// caller until the service replies.
        /// </summary>
        public BaseResponse ProxyConsoleThirdLogin(string connectionId, ProxyConsoleThirdLoginRequest req)
        {
            return SvrObject.ProxyConsoleThirdLogin(connectionId, req);
        }

        public async Task<BaseResponse<TaskSchedulerDto>> GetTaskScheduler(string connectionId, GetTaskSchedulerRequest req)
        {
            return await SvrObject.GetTaskScheduler(connectionId, req);
        }

        /// <summary>
        /// Fire-and-return call. Progress and results are delivered later through
        /// OnUpgradeNotifyEvent and OnSendUpgradeResultEvent.
        /// </summary>
        public void Upgrade(string connectionId, UpgradeRequestDto req)
        {
            SvrObject.Upgrade(connectionId, req);
        }

        /// <summary>
        /// The shortcut operations await the service directly. Execution returns a RunJobDto like
        /// RunJobV2, while get and save return a ProxyShortcutDto.
        /// </summary>
        public async Task<BaseResponse<ProxyShortcutDto>> GetShortcutAsync(string connectionId, ProxyGetShortcutRequest req)
        {
            return await SvrObject.GetShortcutAsync(connectionId, req);
        }

        public async Task<BaseResponse<RunJobDto>> ExecuteShortcutAsync(string connectionId, ProxyExecuteShortcutRequest req)
        {
            return await SvrObject.ExecuteShortcutAsync(connectionId, req);
        }

        public async Task<BaseResponse<ProxyShortcutDto>> SaveShortcutAsync(string connectionId, ProxySaveShortcutRequest req)
        {
            return await SvrObject.SaveShortcutAsync(connectionId, req);
        }
    }
}
