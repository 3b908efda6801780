/*
 * Connects the robot to a remote console through a SignalR-based hub client and converts between
 * the robot's job model and the console's DTOs. Bind or OnStartup parses the connection string,
 * CreateAndConnect builds a new V4ConsoleRobot adapter and client and wires console callbacks to
 * base-class events, and Connect registers the robot. Each Heartbeat call then checks the
 * connection, reconnecting over two calls, refreshes the adapter's heartbeat data and ages the
 * duplicate-job list. Log entries flow through a buffering Rx subject, and files go through upload
 * URIs. Unbind clears the shared _client, _consoleAdapter and _connectionConfig, and
 * console-version checks gate many features.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.WebSockets;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Velrirex.Console.ClusterServices.ExecutionService;
using Velrirex.Console.ClusterServices.PackageService;
using Velrirex.Console.ClusterServices.RobotClient;
using Velrirex.Console.ClusterServices.RobotClient.Model;
using Velrirex.Console.ClusterServices.RobotService.DTO;
using Velrirex.Console.ClusterServices.RobotService.DTO.Request;
using Velrirex.Console.ClusterServices.RobotService.Entity;
using Velrirex.Console.ClusterServices.RobotService.Enums;
using Velrirex.Console.ClusterServices.StorageService;
using Velrirex.Console.DataAbstractions;
using Velrirex.Console.Framework.DTO;
using Velrirex.Robot.Common;
using Velrirex.Robot.Common.Enums;
using Velrirex.Robot.Common.Models;
using Velrirex.Robot.ConsoleAPI.Exceptions;
using Velrirex.Robot.ConsoleAPI.V4.Dto;
using Velrirex.Robot.Platform.FrameworkMigration.Logging;
using Velrirex.Robot.Service.Abstractions.CommonDto;
using Velrirex.Robot.Service.Abstractions.ConsoleProxy;
using Velrirex.Robot.Service.Abstractions.ConsoleProxy.Dto;
using Velrirex.Robot.Service.Abstractions.Entity;
using Velrirex.Robot.Service.Abstractions.Model;
using Velrirex.Robot.Service.Abstractions.Service.Dto;
using Velrirex.Robot.Service.Abstractions.Worker;
using Velrirex.Robot.Service.Abstractions.Worker.Console.Dto;
using Velrirex.Robot.Service.Abstractions.Worker.Console.Model;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using RobotServices.Sdk.Interface.DTO.Request;
using PauseJobRequest = Velrirex.Robot.Service.Abstractions.Worker.Console.Dto.PauseJobRequest;
using ResumeJobRequest = Velrirex.Robot.Service.Abstractions.Worker.Console.Dto.ResumeJobRequest;
using PackageVersionArgument = Velrirex.Console.ClusterServices.PackageService.PackageVersionArgument;
using RobotTaskSchedulerDTO = Velrirex.Console.ClusterServices.RobotService.DTO.RobotTaskSchedulerDTO;
using RunInstanceResult = Velrirex.Console.ClusterServices.ExecutionService.RunInstanceResult;
using TaskScheduler = Velrirex.Robot.Service.Abstractions.Entity.TaskScheduler;

namespace Velrirex.Robot.ConsoleAPI.V4
{
    /// <summary>
    /// Console proxy for the v4 protocol. Incoming console calls arrive as adapter events and are
    /// forwarded to the base class's RunJob, StopJob, PauseJob, ResumeJob and sync delegates.
    /// Outgoing reports call the hub client directly. Most members read _client or _consoleAdapter,
    /// and either can be null before CreateAndConnect or after Unbind.
    /// </summary>
    public class V4Console : ConsoleBase
    {

        /// <summary>
        /// 控制台支持的最低版本要求:
        /// 1.1: 视频文件异步上传
        /// 1.3: 允许上报控制台没有启动的任务的状态;
        /// 1.3: 允许同步版本的HeartbeatV2
        /// 1.4: 使用中断中状态
        /// 1.5: 机器人日志文件上传
        /// 1.8: ReportAssetLogs, 视频文件上传V2接口 
        /// </summary>
        private static readonly Version SupportUploadVideoAsyncVersion = new Version("1.1");
        /// <summary>
        /// Each minimum version below is compared by one of the Support* properties near the end of
        /// the class. Those properties call the adapter's VersionCheck and compare the answer with
        /// true, so with no adapter every feature reads as unsupported.
        /// </summary>
        private static readonly Version _supportReportLocalJobVersion = new Version("1.3");
        private static readonly Version _supportSyncVersion = new Version("1.3");
        private static readonly Version _supportJobStatusAbortedVersion = new Version("1.4");
        private static readonly Version _supportLogFileUploadVersion = new Version("1.5");

        /// <summary>
        /// Gates the extra device-info report that ReportMachineInfoAsync sends after connecting,
        /// in addition to the basic machine info that every console receives.
        /// </summary>
        private static readonly Version SupportHeartbeatV2AsyncVersion = new Version("1.3");
        /// <summary>
        /// Gates the V2 upload-URI request in UploadVideoFile and the saving of upload progress
        /// into the model's ExtraData after a failed attempt.
        /// </summary>
        private static readonly Version SupportUploadFileV2AsyncVersion = new Version("1.8");

        private static readonly SharedResources.VelrirexLogger Log = SharedResources.VelrirexLogger.GetLogger<V4Console>();

        /// <summary>
        /// Evaluated at most once per process, on the first CreateAndConnect. A later change to the
        /// app setting is not seen until restart. The value is trimmed and compared without regard
        /// to case, so " HTTP " also selects long polling.
        /// </summary>
        private static Lazy<bool> UseHttpLongpolling = new Lazy<bool>(() =>
        {
            try
            {
                return string.Equals(System.Configuration.ConfigurationManager.AppSettings["ConsoleProtocol"]?.Trim(), "http", StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        });

        /// <summary>
        /// Hub error codes that mean the binding is invalid. Hitting any of them unbinds the robot
        /// instead of retrying.
        /// </summary>
        static readonly List<int> UnbindErrorCode = new List<int>()
        {
            (int)RobotHubExceptionCode.InvalidArgument,
            (int)RobotHubExceptionCode.InvalidClientId,
            (int)RobotHubExceptionCode.ConnectionExpired,
            (int)RobotHubExceptionCode.InvalidClient,
            (int)RobotHubExceptionCode.UserAccountSuspended,
            (int)RobotHubExceptionCode.MachineMismatch,
        };

        /// <summary>
        /// Maps console licence SKUs to the local edition. Binding with activation fails when the
        /// console SKU is unmapped or maps to a different edition.
        /// </summary>
        static readonly Dictionary<string, Velrirex.Robot.Common.Sku> _skuMapping = new Dictionary<string, Sku>()
        {
            {RpaLicenseSku.Enterprise.ToString(),Sku.Enterprise},
            {RpaLicenseSku.Enterprise_basic.ToString(),Sku.Enterprise},
            {RpaLicenseSku.Enterprise_pro.ToString(),Sku.Enterprise},
            {RpaLicenseSku.Enterprise_Floating.ToString(),Sku.Enterprise},
            {RpaLicenseSku.Community.ToString(),Sku.Community}
        };

        /// <summary>
        /// Used by IsConnected when the console reports no usable interval. Multiplied by ten
        /// there, so a connection with no heartbeat for 300 seconds counts as lost.
        /// </summary>
        private const int DefaultHeartbeatIntervalSeconds = 30;

        /// <summary>
        /// Path template appended to ApiBaseUrl by GetRobotInstallerDownloadUrl. The placeholder
        /// takes "Community" for that SKU and "Enterprise" for any other, giving a path ending in
        /// "/Robot/Enterprise/latestVersion".
        /// </summary>
        private const string GetInstallerDownloadUrl = @"/v2/installations/Robot/{0}/latestVersion";

        /// <summary>
        /// Run instance id last pushed to the adapter, or null when no job is reported. Both
        /// UpdateRunningState and UpdateCurrentJobId write it, and the latter compares it with the
        /// job list to detect changes.
        /// </summary>
        private string _currentJobId = null;

        /// <summary>
        /// Armed by UpdateCurrentJobId when it first sees a mismatch, and cleared once the change
        /// has been pushed. It carries state from one heartbeat refresh to the next.
        /// </summary>
        private bool _nextTrigger = false;

        /// <summary>
        /// Guards _idempotentJobList. IdempotentCheck and IdempotentClean both take it, so a
        /// check-and-insert cannot interleave with the aging pass.
        /// </summary>
        private readonly object _jobListLock = new object();
        /// <summary>
        /// Maps each recently delivered run instance id to the number of heartbeats it has
        /// survived. Values are only 0 or 1, because IdempotentClean removes an entry once it
        /// reaches 1.
        /// </summary>
        private readonly Dictionary<string, int> _idempotentJobList = new Dictionary<string, int>();

        /// <summary>
        /// Starts null, so IsLicensed reports false until the first non-empty SKU arrives through
        /// ServerSkuChanged while IsConnected is true. It is written only in that handler.
        /// </summary>
        private string _lastSku = null;

        /// <summary>
        /// Building the 1.5 s log pipeline in the constructor means ReportJobLog can push entries
        /// to the subject even before any job has switched to realtime mode.
        /// </summary>
        public V4Console(UserContext context, ISystemInfoProvider systemInfoProvider) : base(context, systemInfoProvider)
        {
            SetLogsUploadingMode(false);
        }

        #region Launch

        /// <summary>
        /// 启动服务
        /// </summary>
        public override void Bind(ConsoleConnectDto bindRequest)
        {
            // Stored before connecting. ConsoleSku is read again in the activation SKU check below
            // and by GetNewVersionDownloadUrl, and ConnectionString is reparsed by
            // CreateAndConnect when it is given no options.
            ConsoleSku = bindRequest.Sku;
            ConnectionString = bindRequest.BindKey;

            // Parsing happens outside the try, so a malformed bind key reaches the caller as
            // InvalidConnectionString rather than being wrapped into ConnectionInvalidException
            // below.
            _connectionConfig = GetOptionsByConnectionString(this.ConnectionString);
            try
            {
                // Builds the adapter and client and blocks until the hub handshake and
                // registration finish. Anything thrown by Connect surfaces here.
                CreateAndConnect(_connectionConfig);
            }
            catch (RobotHubException hex)
            {
                // InvalidClient, a plain server error, or a missing hub method makes the caller
                // fall back to an older API. A WebSocket handshake rejected with 403 is reported
                // as WebSocket not being supported.
                switch (hex.ErrorCode)
                {
                    case RobotHubExceptionCode.InvalidClient:
                        {
                            Log.Warn("Console return invalid client", nameof(Bind));
                            throw new Exceptions.NeedDowngradeException();
                        }
                    // Each step of this pattern must match: the hub error's inner
                    // WebSocketException, its inner WebException, an HttpWebResponse, and status
                    // 403. If any layer is missing the case fails and the plain ServerError case
                    // below catches it, because a switch takes the first matching case.
                    case RobotHubExceptionCode.ServerError when hex.InnerException is WebSocketException wex
                        && wex?.InnerException is WebException web
                        && web?.Response is HttpWebResponse webr
                        && webr.StatusCode == HttpStatusCode.Forbidden:
                        {
                            throw new NotSupportWebSocketException();
                        }
                    case RobotHubExceptionCode.ServerError:
                        Log.Warn("Console return 500", nameof(Bind));
                        throw new Exceptions.NeedDowngradeException();
                    // Matches any error code, so it must stay after the specific cases. A
                    // ServerError whose hub message says the method does not exist has already
                    // been caught above and also downgrades.
                    case var _
                        when hex.InnerException is Microsoft.AspNetCore.SignalR.HubException sEx && sEx.Message.Contains("Method does not exist"):
                        Log.Warn("The console does not implement the v2 api, try v1 api", nameof(Bind));
                        throw new Exceptions.NeedDowngradeException();
                    default:
                        {
                            // Any remaining hub code is converted into an exception chosen by
                            // ExceptionConverter from that code, with the hub exception attached.
                            throw ExceptionConverter.ToException(hex.ErrorCode, hex);
                        }

                }

            }
            catch (Exception ex)
            {
                // Exceptions thrown inside the RobotHubException handler above are not caught by
                // this sibling clause, because C# does not route a catch block's throw to other
                // catch blocks of the same try. NeedDowngradeException therefore reaches the
                // caller unwrapped, and only non-hub failures become ConnectionInvalidException.
                Log.Error(ex, "bind failed");
                throw new Exceptions.ConnectionInvalidException(ex);
            }

            // The SKU check runs only for activation and only when the console reports a non-blank
            // SKU. For example, a console SKU of Enterprise_pro maps to Enterprise, so binding
            // with ConsoleSku Community fails, while a blank console SKU skips the check.
            if (bindRequest.IsActivate)
            {
                if (!string.IsNullOrWhiteSpace(_consoleAdapter.ServerLicensedSku))
                {
                    if (!_skuMapping.ContainsKey(_consoleAdapter.ServerLicensedSku) ||
                    _skuMapping[_consoleAdapter.ServerLicensedSku] != this.ConsoleSku)
                    {
                        // The client is stopped before throwing, so a rejected activation leaves
                        // no open hub connection. IsBound has not been set yet, so the robot stays
                        // unbound.
                        StopClient();
                        throw new Exceptions.SkuNotMatchedException();
                    }
                }
            }

            // Copied once per bind. ReportJobResult compares the serialized result against it
            // before sending.
            MessageSizeLimit = _consoleAdapter.MessageSizeLimit;

            // IsBound and RobotId are set before the empty-SKU test, so the Unbind below runs
            // against a fully bound state.
            IsBound = true;
            RobotId = _connectionConfig.ClientId;

            // A console that answered no SKU while the robot connected has unbound it, as the SKU
            // handler below does once the robot is bound.
            if (_consoleAdapter?.ServerLicensedSku?.Length == 0 && !IsLocalActivated)
            {
                Log.Info("Console has unbound the robot, local unbinding...");
                // Only an empty string triggers this. A null SKU makes the null-conditional Length
                // null, which does not equal 0, so that case continues to start the heartbeat.
                Unbind();
                return;
            }

            //开启心跳
            StartHeartbeat();
        }

        /// <summary>
        /// Blocks until the hub client has stopped. Every exception is swallowed, so the caller's
        /// own exception, such as the SKU mismatch, is the one that surfaces.
        /// </summary>
        private void StopClient()
        {
            try
            {
                _client.StopAsync().GetAwaiter().GetResult();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Fields are cleared before stopping, so callbacks that are still running see no client.
        /// The stop is not awaited.
        /// </summary>
        public override void Unbind()
        {
            // Clearing the adapter first makes every Support* property false and turns the
            // adapter's null-conditional calls elsewhere into no-ops while the stop is in
            // progress.
            _consoleAdapter = null;
            _connectionConfig = null;

            var client = _client;
            _client = null;

            if (client != null)
            {
                // The reconnect log handlers are detached from the old client before it is
                // stopped.
                client.Reconnecting -= Reconnecting;
                client.Reconnected -= Reconnected;
                client.StopAsync();
            }
            base.Unbind();
        }

        #endregion

        #region 日志

        /// <summary>
        /// Single subject shared by every log entry. It is never replaced. Only its subscription is
        /// rebuilt by ResetBatchLogProvider, so entries pushed during a switch go to whichever
        /// pipeline is subscribed at that moment.
        /// </summary>
        private Subject<BatchLogItem> _subject = new Subject<BatchLogItem>();
        /// <summary>
        /// Token whose cancellation disposes the current Rx subscription. It is replaced on each
        /// reset.
        /// </summary>
        private CancellationTokenSource _subjectCancelTokenSource = new CancellationTokenSource();

        /// <summary>
        /// Null only until the constructor's first SetLogsUploadingMode call. ReportJobLog treats
        /// null as realtime off.
        /// </summary>
        private bool? _realtimeLogUploadingSwitchOn;
        /// <summary>
        /// Pairs a job id with its upload-after-complete decision. A single slot, so logs
        /// interleaved from two jobs cause a fresh lookup on every switch.
        /// </summary>
        private Tuple<string, bool> _jobUploadLogCache;

        /// <summary>
        /// The run instance id is not used here. The 500 ms window applies to all log entries until
        /// the mode is switched back.
        /// </summary>
        public override async Task PrepareRealtimeLogUploading(Guid runInstanceId)
        {
            SetLogsUploadingMode(true);
            await Task.CompletedTask; // 进入短期缓存预告流日志模式。
        }

        /// <summary>
        /// Returns to the 1.5 s batching window. RunConsoleJob also does this after handing a job
        /// off.
        /// </summary>
        public override Task CloseRealtimeLogUploading()
        {
            SetLogsUploadingMode(false);
            return Task.CompletedTask;
        }

        /// <summary>
        /// A null switch state compares unequal to both true and false, so the first call always
        /// builds the pipeline. Later calls with the same mode do nothing.
        /// </summary>
        private void SetLogsUploadingMode(bool realtime)
        {
            if (realtime == _realtimeLogUploadingSwitchOn)
            {
                return;
            }
            if (realtime)
            {
                // Realtime mode uses a short 500 ms window so the console sees logs sooner. Normal
                // mode batches for 1.5 s.
                ResetBatchLogProvider(0.5); // 500ms
                _realtimeLogUploadingSwitchOn = true;
            }
            else
            {
                ResetBatchLogProvider(1.5); // 1.5s
                _realtimeLogUploadingSwitchOn = false;
            }
        }

        /// <summary>
        /// Cancelling the old token disposes the previous subscription before a new one is made, so
        /// only one pipeline drains the subject at a time.
        /// </summary>
        private void ResetBatchLogProvider(double uploadWindowInSeconds)
        {
            _subjectCancelTokenSource.Cancel();
            // The new pipeline emits a batch when 99 entries collect or the window ends, whichever
            // comes first, and drops empty windows. Concat runs the uploads one at a time in
            // order. For example, 250 entries within one 1.5 s window go out as batches of 99, 99
            // and 52.
            _subjectCancelTokenSource = new CancellationTokenSource();
            // 控制台框架中收到的只是单条，而实际这里是放在一起发送的
            // 如果消费速度跟不上，队列会一直处理
            _subject
                .Buffer(TimeSpan.FromSeconds(uploadWindowInSeconds), 99)
                .Where(x => x.Count > 0)
                .Select(list => Observable.FromAsync(() => BatchReport(list)))
                .Concat()
                .Subscribe(new Action<Unit>((x) =>
                {
                }), _subjectCancelTokenSource.Token);
        }

        /// <summary>
        /// Called by the pipeline for each non-empty buffer. It never throws, so one failed batch
        /// does not end the Rx subscription.
        /// </summary>
        private async Task BatchReport(IList<BatchLogItem> logs)
        {
            if (logs == null || !logs.Any())
            {
                return;
            }

            try
            {
                // Logs are sent one bulk call per run instance. A hub error falls back to sending
                // that group's entries one by one, and the remaining groups still proceed.
                var logsGroupByJob = logs.GroupBy(p => p.Item.RunInstanceId);
                foreach (var group in logsGroupByJob)
                {
                    try
                    {
                        // Only HubException triggers the per-entry fallback. Any other exception,
                        // including the NullReferenceException from awaiting a null task when the
                        // client is gone, goes to the outer catch, and the groups not yet sent are
                        // dropped.
                        await _client?.BulkReportLogsAsync(group.Select(p => p.Item).ToList());
                    }
                    catch (Microsoft.AspNetCore.SignalR.HubException ex)
                    {
                        Log.Error("BatchReport hubException:{0}", ex.Message);
                        try
                        {
                            // The fallback stops at the first failing entry, and the rest of that
                            // group is not sent.
                            foreach (var log in group)
                            {
                                await _client?.ReportLogAsync(log.Item);
                            }
                        }
                        catch (Exception ex2)
                        {
                            Log.Error("ReportLogAsync error:{0}", ex2.Message);
                        }
                        continue;
                    }
                }

                // The count covers every entry in the buffer, including those whose upload failed
                // and was only logged.
                Log.Debug("Batch reported {0} logs", logs.Count);
            }
            catch (Exception ex)
            {
                Log.Error("batch report job log error:{0}", ex.Message);
            }
        }

        /// <summary>
        /// Returns at once. The real work runs on the thread pool, so entries may reach the subject
        /// in a different order than ReportJobLog was called.
        /// </summary>
        public override void ReportJobLog(ReportJobLogToConsoleRequest req)
        {
            if (req == null)
            {
                return;
            }

            // Runs in the background so the caller never waits on the hub. Failures here go
            // unobserved.
            _ = Task.Run(async () =>
              {
                  var log = req.JobLog;

                  // Read when the background task runs, not when ReportJobLog was called, so a
                  // mode switch in between affects this entry.
                  var isRealtimeLogEnable = _realtimeLogUploadingSwitchOn ?? false;

                  bool uploadFileLogAfterCompleted;
                  // Caches the upload-after-complete decision for the most recent job id only.
                  // Switching jobs triggers a new lookup.
                  if (_jobUploadLogCache != null && _jobUploadLogCache.Item1 == log.JobId)
                  {
                      uploadFileLogAfterCompleted = _jobUploadLogCache.Item2;
                  }
                  else
                  {
                      var runInstanceId = Guid.Parse(log.JobId);
                      // A valid UploadFileLog custom property overrides the per-instance query to
                      // the console.
                      if (req?.CustomProperties != null && req.CustomProperties.ContainsKey("UploadFileLog")
                          && bool.TryParse(req.CustomProperties["UploadFileLog"], out var logUpload))
                      {
                          uploadFileLogAfterCompleted = logUpload;
                      }
                      else
                      {
                          // Asks the console only when the job id differs from the cached one and
                          // no valid UploadFileLog property was supplied. RunConsoleJob sets that
                          // property when the console sent a value.
                          uploadFileLogAfterCompleted = await _client.IsUploadLogsAfterCompleteEnabled(runInstanceId);
                      }
                      _jobUploadLogCache = new Tuple<string, bool>(log.JobId, uploadFileLogAfterCompleted);
                  }

                  // When the file log is uploaded after completion and realtime streaming is off,
                  // entries are not streamed at all.
                  if (uploadFileLogAfterCompleted && !isRealtimeLogEnable)
                      return;

                  // When both the completion upload and realtime streaming are on, entries are
                  // marked JustForOutline.
                  bool justForOutline = uploadFileLogAfterCompleted & isRealtimeLogEnable;

                  if (log == null)
                  {
                      return;
                  }

                  // Jobs started locally are reported only when the console is at version 1.3 or
                  // later.
                  if (log.Source != JobSource.Console && !SupportReportLocalJob)
                  {
                      return;
                  }

                  if (string.IsNullOrWhiteSpace(log.JobId))
                  {
                      Log.Error("ReportJobLog jobId is empty");
                      return;
                  }

                  var v4Log = ConvertJobLog(log);

                  // JustForOutline is true only when upload after completion and realtime
                  // streaming are both on. When upload after completion is off, entries stream in
                  // full whatever the realtime switch says.
                  v4Log.JustForOutline = justForOutline;

                  TaskCompletionSource<int> completeEvent = new TaskCompletionSource<int>();

                  // OnNext returns at once. The entry is sent in the next batch window by
                  // BatchReport.
                  _subject.OnNext(new BatchLogItem()
                  {
                      TaskCompletionSource = completeEvent,
                      Item = v4Log
                  });
              });
        }

        /// <summary>
        /// Returns null when the job id or the robot id is not a Guid. Callers must filter nulls.
        /// </summary>
        private RunInstanceLogEntryV2 ConvertJobLog(Velrirex.Robot.Service.Abstractions.Model.JobLog log)
        {
            // Shared by ReportJobLog and ReportJobLogsQueryResult. Both a Guid job id and a Guid
            // RobotId are required before any fields are copied.
            RunInstanceLogEntryV2 v4Log = null;

            Guid runInstanceId;
            if (!Guid.TryParse(log.JobId, out runInstanceId))
            {
                Log.Error("ReportJobLog invalid jobId:{0}", log.JobId);

                return v4Log;
            }

            Guid robotId;
            if (!Guid.TryParse(RobotId, out robotId))
            {
                Log.Error("ReportJobLog invalid robotId:{0}", RobotId);
                return v4Log;
            }

            var fileName = log.FileName;
            if (!string.IsNullOrWhiteSpace(fileName))
            {
                // Keeps the path after "<JobId>\" and drops the last five characters of the file
                // name. Backslashes become '/', and the result is joined with the activity id into
                // NodeId.
                var index = log.FileName.IndexOf(log.JobId) + log.JobId.Length + 1;
                // Example: a FileName of "x\<JobId>\a\flowXXXXX" starts the cut right after
                // "<JobId>\", takes "a\flowXXXXX" minus five characters to get "a\flow", and then
                // becomes "a/flow". If JobId is absent, IndexOf gives -1 and the cut starts at
                // offset JobId.Length. A name shorter than that offset plus five makes Substring
                // throw.
                fileName = log.FileName.Substring(index, log.FileName.Length - index - 5);
                fileName = fileName.Replace("\\", "/");
            }

            // With no FileName, NodeId is just "|" followed by the activity id, because
            // concatenating a null or empty string adds nothing. A null Content becomes an empty
            // message.
            v4Log = new RunInstanceLogEntryV2
            {
                CreatedAt = log.Timestamp,
                Message = log.Content ?? string.Empty,
                NodeId = fileName + "|" + log.ActivityRefId,
                RunInstanceId = runInstanceId,
                RobotId = robotId,
                LogLevel = log.Level.ToString(),
                LogType = log.Type.ToString(),
                FileName = log.ConsoleFileName,
            };
            return v4Log;
        }

        #endregion

        #region Job 请求

        /// <summary>
        /// Always answers with the console's request id when the hub is reachable. A null result or
        /// entity list sends a null list and empty offset. Entries that fail ConvertJobLog are
        /// dropped. A failure is logged only, so the console then gets no answer.
        /// </summary>
        public override async Task ReportJobLogsQueryResult(Guid requestId, JobLogQueryResultDto queryResult)
        {
            try
            {
                if (queryResult?.Entities == null)
                {
                    await _client.ReportLogsQueryResultAsync(requestId, null, string.Empty, string.Empty);
                    return;
                }
                var list = queryResult.Entities
                    .Select(x => ConvertJobLog(x))
                    .Where(x => x != null).ToList();

                await _client.ReportLogsQueryResultAsync(requestId, list, string.Empty, queryResult.NextOffset);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "ReportJobLogsQueryResult error");
            }
        }

        /// <summary>
        /// 截图返回图片名称
        /// </summary>
        private async Task<string> UploadImage(string screenShotPath, Guid runInstanceId)
        {
            try
            {
                // The bare file name is both the storage object name and the return value. Any
                // failure, including a missing file, returns null instead of throwing.
                string imageName = Path.GetFileName(screenShotPath);
                using (var fs = GetFileStream(screenShotPath))
                {
                    // Uses the multipart overload with fresh progress data, so a screenshot upload
                    // never resumes from an earlier attempt.
                    var result = await this._client.GetUploadUriAsync(imageName, fs.Length, runInstanceId);
                    if (!await UploadFileStreamToStorage(RobotServiceApiUrl, imageName, result, fs, new UploadProgressData()))
                    {
                        return null;
                    }
                }
                return imageName;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "UploadImage error");
                return null;
            }
        }


        /// <summary>
        /// Caches only a positive answer for the last instance checked. A negative result is
        /// queried again on the next call.
        /// </summary>
        private Guid runInstanceExist_Check_RunInstanceId = Guid.Empty;
        private bool runInstanceExist_Check_Result = false;

        /// <summary>
        /// Example: checking A when the console says yes caches A. A second check of A makes no hub
        /// call. Checking B makes a call and overwrites the cache, so a later check of A queries
        /// again.
        /// </summary>
        public override async Task<bool> TestRunInstanceExistAsync(Guid runInstanceId)
        {
            if (runInstanceId == runInstanceExist_Check_RunInstanceId
                && runInstanceExist_Check_Result == true)
            {
                return true;
            }
            this.runInstanceExist_Check_RunInstanceId = runInstanceId;
            this.runInstanceExist_Check_Result = await this._client.CheckRunInstanceExistAsync(runInstanceId);
            return this.runInstanceExist_Check_Result;
        }

        public override async Task<string> UploadSnapshot(Guid runInstanceId, string screenShotPath)
        {
            return await UploadImage(screenShotPath, runInstanceId);
        }

        /// <summary>
        /// Uses the single-stream upload, whose callback latches any failed HTTP response to false.
        /// Every exception, including a null upload URL or a missing base URL, ends in false.
        /// </summary>
        public override async Task<bool> UploadLogFile(Guid runInstanceId, string logFile, Stream stream)
        {
            try
            {
                Log.Debug("[{0}]Upload log file:{1}", runInstanceId, logFile);

                var result = await this._client.GetRunInstanceLogUploadUrlAsync(logFile, runInstanceId);

                if (result == null)
                {
                    Log.Warning("[{0}]RunInstanceLogUploadUrl is null", runInstanceId);
                    return false;
                }

                return await UploadFileStreamToStorage(RobotServiceApiUrl, logFile, result, stream);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "[{0}]Upload log file error", runInstanceId);
                return false;
            }
        }

        /// <summary>
        /// True only if the hub call completed. Failures are logged and turned into false.
        /// </summary>
        public override async Task<bool> ReportLogUploaded(Guid runInstanceId, IList<string> logCategories)
        {
            try
            {
                Log.Debug("Report log file uploaded");
                await this._client.SetRunInstanceLogUploaded(logCategories, runInstanceId);
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Report log file uploaded error");
                return false;
            }
        }

        /// <summary>
        /// Results from locally started jobs are skipped on consoles older than 1.3. An invalid run
        /// instance, console job or robot id throws ArgumentException, which the general catch
        /// below logs, so the caller sees a normal return.
        /// </summary>
        public override async Task ReportJobResult(JobResult result, bool isRetry, CancellationToken token = default)
        {
            if (result.Source != JobSource.Console && !SupportReportLocalJob)
            {
                return;
            }

            try
            {
                if (!Guid.TryParse(result.JobId, out Guid runInstanceId))
                {
                    throw new ArgumentException("JobId cannot convert to runinstanceId");
                }

                // Reads VideoStartAt's ticks as UTC and then subtracts the local offset. With a
                // +08:00 offset, 10:00 becomes 02:00 UTC.
                DateTimeOffset? videoStartAt = null;
                if (result.VideoStartAt != null)
                {
                    var now = DateTimeOffset.Now;
                    var givenOffset = new DateTimeOffset((result.VideoStartAt.Value).Ticks, TimeSpan.Zero);
                    videoStartAt = givenOffset.Add(-now.Offset);
                }

                if (!Guid.TryParse(result.SourceJobId, out Guid consoleJobId))
                {
                    throw new ArgumentException("SourceJobId cannot convert to consoleJobId");
                }
                if (!Guid.TryParse(RobotId, out Guid robotId))
                {
                    throw new ArgumentException("RobotId cannot convert to guid robotId");
                }
                // Abort takes precedence over success. A result flagged both aborted and
                // successful is reported as Aborted.
                var status = result.IsAborted ? RunInstanceResultStatus.Aborted :
                    result.IsSuccess ? RunInstanceResultStatus.Success : RunInstanceResultStatus.Failed;

                var consoleResult = new RunInstanceResult()
                {
                    JobId = consoleJobId,
                    RunInstanceId = runInstanceId,
                    RobotId = robotId,
                    Status = status,
                    ExitCode = result.ExitCode,
                    VideoStartAt = videoStartAt,
                    VideoFileName = result.VideoFileId,
                };

                // A result with no outputs sends null arguments, not an empty list.
                consoleResult.Arguments = result.OutputResult?.Outputs?.Select(p => new PackageVersionArgument()
                {
                    Name = p.Name,
                    DefaultValue = p.Value,
                    Type = p.Type,
                }).ToList();

                // Rejects the result before sending when the serialized JSON plus a 100-character
                // margin exceeds the console's message size limit.
                string messageSizeString;
                if (MessageSizeLimit != null)
                {
                    messageSizeString = JsonConvert.SerializeObject(consoleResult);
                    if (messageSizeString.Length + 100 > MessageSizeLimit)
                        throw new MessageTooLongException();
                }

                // Awaited with the caller's token. Cancellation surfaces as TaskCanceledException
                // and is rethrown below.
                var reply = await _client.ReportCompletionAsync(consoleResult, token);
                // On the first attempt the running state is cleared right away, so a job started
                // next does not see the old instance. Retries leave the state alone.
                if (!isRetry)
                {
                    // 确保快速重启时发生正常的状态释放
                    UpdateRunningState(null, false);
                }

                // A refused reply is turned into ConsoleException. The running state has already
                // been cleared above when this is the first attempt.
                if (reply != null && !reply.IsSuccess)
                {
                    throw new ConsoleException(ConsoleErrorCode.InternalServerError, reply.ErrorMessage);
                }
            }
            catch (TaskCanceledException)
            {
                throw;
            }
            catch (ConsoleExceptionBase)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Connection-level errors are rethrown. All other failures, including the
                // invalid-id ArgumentExceptions above, are only logged, and the method returns
                // normally.
                if (ExceptionConverter.IsSignalRConnectionError(ex))
                {
                    throw;
                }

                Log.Error(ex, "job result report failed");
            }
        }

        #region 取消任务

        /// <summary>
        /// Marks the job as running before anything else, flagged as a non-console job when its
        /// source is not the console. A JobId that is neither null nor a Guid throws from
        /// UpdateRunningState, before the version check.
        /// </summary>
        public override async Task ReportJobStart(ReportJobStartDto dto, CancellationToken token = default)
        {
            // Running state is updated even when the console is too old to receive the start
            // report.
            UpdateRunningState(dto.JobId, dto.Source != JobSource.Console);

            if (!SupportSyncVersion)
            {
                Log.Warn("current api version is not support report job start");
                return;
            }

            // Both the run instance id and the console job id must parse. Otherwise the start is
            // logged and skipped without throwing.
            if (!Guid.TryParse(dto.JobId, out Guid runInstanceId) || !Guid.TryParse(dto.SourceJobId, out Guid jobId))
            {
                Log.Error("report job start failed, invalid jobId:{0}, runInstanceId:{1}", dto.SourceJobId, dto.JobId);
                return;
            }

            Guid? taskschedulerGuid = null;

            if (dto.TaskSchedulerId != null)
            {
                try
                {
                    var id = dto.TaskSchedulerId.Value;
                    // Formats the integer scheduler id as the last twelve digits of a Guid. The
                    // value 42 becomes 00000000-0000-0000-0000-000000000042.
                    taskschedulerGuid = new Guid(id.ToString("00000000-0000-0000-0000-000000000000"));
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "convert taskscheduler id:{0} to guid failed");
                }
            }

            // Both ModifiedAt and StartedAtUTC come from JobStartTime converted to UTC. ModifiedBy
            // is null unless the user id is a Guid, and PackageName falls back to the workflow
            // name. Any trigger other than TaskScheduler counts as Manual. With no timeout, both
            // the timeout value and its unit default to 0.
            var reply = await _client.ReportStartAsync(new ReportStartRequestDTO()
            {
                Arguments = dto.Arguments?.Select(p => new PackageVersionArgument
                {
                    Name = p.Name,
                    DefaultValue = p.Value,
                    Type = p.Type
                }).ToList(),
                Id = runInstanceId,
                JobId = jobId,
                ModifiedAt = new DateTimeOffset(dto.JobStartTime.ToUniversalTime()),
                ModifiedBy = Guid.TryParse(dto.User?.Id, out Guid userId) ? (Guid?)userId : null,
                ModifiedByName = dto.User?.UserName,
                Name = dto.Name,
                PackageName = dto.PackageName ?? dto.Name,
                PackageVersion = dto.PackageVersion,
                StartedAtUTC = new DateTimeOffset(dto.JobStartTime.ToUniversalTime()),
                JobStartedById = taskschedulerGuid,
                JobStartedBy = dto.TaskSchedulerName,
                RobotJobStartType = dto.TriggeredType == JobTriggeredType.TaskScheduler ?
                    RobotJobStartType.TaskScheduler : RobotJobStartType.Manual,
                RunAsAdministrator = dto.RunAsAdmin,
                ExecutionTimeout = (uint?)dto.Timeout?.TotalSpan ?? 0,
                ExecutionTimeoutUnit = GetTimeoutType(dto.Timeout?.SpanType) ?? 0

            }, token);

            // Unlike most reports in this class, a refused start reply is thrown to the caller as
            // ConsoleException instead of being logged.
            if (reply != null && !reply.IsSuccess)
            {
                throw new ConsoleException(ConsoleErrorCode.InternalServerError, reply.ErrorMessage);
            }
        }

        /// <summary>
        /// Maps the robot timeout unit to the console enum. Null or an unknown unit gives null.
        /// </summary>
        private WorkflowExecutionTimeout? GetTimeoutType(TimeoutSetting.Type? timeoutType)
        {
            if (timeoutType == null)
            {
                return null;
            }

            switch (timeoutType)
            {
                case TimeoutSetting.Type.Hours:
                    return WorkflowExecutionTimeout.Hours;
                case TimeoutSetting.Type.Minutes:
                    return WorkflowExecutionTimeout.Minutes;
                case TimeoutSetting.Type.Seconds:
                    return WorkflowExecutionTimeout.Seconds;
                default:
                    return null;
            }
        }

        #endregion

        #region Packages

        /// <summary>
        /// The first page of 50 gives the total count, and the remaining pages are fetched in
        /// sequence. A failed or empty page stops paging and keeps what was already loaded.
        /// </summary>
        public override List<ConsolePackage> GetPackages(GetConsolePackagesRequest req)
        {
            try
            {
                var reqDto = new QueryPackageRequestV2DTO()
                {
                    PageIndex = 0,
                    PageSize = 50
                };

                var firstPageData = _client.GetPackagesAsync(reqDto).GetAwaiter().GetResult();

                // A null answer, a zero count or a missing list returns an empty list rather than
                // throwing.
                if (firstPageData == null || firstPageData.Count == 0 || firstPageData.List == null)
                {
                    return Enumerable.Empty<ConsolePackage>().ToList();
                }

                var list = firstPageData.List.ToList();

                // A count of exactly 50 fits in page 0 and skips paging. Counts of 51 through 100
                // give one extra page.
                if (firstPageData.Count > reqDto.PageSize)
                {
                    // The number of extra pages is (Count-1)/PageSize. Count 120 gives 2 more
                    // pages, after page 0.
                    var pageCount = (firstPageData.Count - 1) / reqDto.PageSize;
                    for (int i = 0; i < pageCount; i++)
                    {
                        try
                        {
                            // The page index is advanced before each request, so the extra
                            // requests ask for pages 1 through pageCount.
                            reqDto.PageIndex = reqDto.PageIndex + 1;
                            var pageData = _client.GetPackagesAsync(reqDto).GetAwaiter().GetResult();
                            if (pageData?.List == null)
                            {
                                break;
                            }
                            list.AddRange(pageData.List);
                        }
                        catch (Exception ex)
                        {
                            Log.Error("GetConsolePackages paged error:{0}", ex.Message);
                            break;
                        }
                    }
                }

                // The search filter is applied on the client side, after all pages are loaded, and
                // ignores case.
                if (!string.IsNullOrWhiteSpace(req.SearchKey))
                {
                    // The match is a substring test on the package name. A blank search key keeps
                    // every package.
                    list = list.Where(p => p.Name.IndexOf(req.SearchKey, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
                }

                // Only the id, as a string, and the name are passed on. Other package fields are
                // dropped.
                return list.Select(p => new ConsolePackage()
                {
                    Id = p.Id.ToString(),
                    Name = p.Name
                }).ToList();
            }
            catch (Exception ex)
            {
                Log.Error("GetConsolePackages error:{0}", ex.Message);
                throw new NetworkErrorException(ex);
            }
        }

        /// <summary>
        /// The package id must be a Guid string. Otherwise the Guid constructor throws and the
        /// error is wrapped in NetworkErrorException. Paging follows GetPackages, with no search
        /// filter.
        /// </summary>
        public override List<ConsolePackageVersion> GetPackageVersions(string packageId)
        {
            try
            {
                var pId = new Guid(packageId);

                var reqDto = new QueryPackageVersionRequestV2DTO()
                {
                    PageIndex = 0,
                    PageSize = 50
                };

                var firstPageData = _client.GetPackageVersionsAsync(pId, reqDto).GetAwaiter().GetResult();
                if (firstPageData == null || firstPageData.Count == 0 || firstPageData.List == null)
                {
                    return Enumerable.Empty<ConsolePackageVersion>().ToList();
                }

                var list = firstPageData.List.ToList();

                if (firstPageData.Count > reqDto.PageSize)
                {
                    var pageCount = (firstPageData.Count - 1) / reqDto.PageSize;
                    for (int i = 0; i < pageCount; i++)
                    {
                        try
                        {
                            reqDto.PageIndex = reqDto.PageIndex + 1;
                            var pageData = _client.GetPackageVersionsAsync(pId, reqDto).GetAwaiter().GetResult();
                            if (pageData?.List == null)
                            {
                                break;
                            }
                            list.AddRange(pageData.List);
                        }
                        catch (Exception ex)
                        {
                            Log.Error("GetPackageVersions paged error:{0}", ex.Message);
                            break;
                        }
                    }
                }

                // Argument directions are cast by numeric value between the two enums. A missing
                // IgnoreSupportCheck becomes false.
                return list.Select(p => new ConsolePackageVersion()
                {
                    Id = p.Id.ToString(),
                    Remark = p.Description,
                    Version = p.Version,
                    Arguments = p.Arguments?.Select(q => new ArgumentDto()
                    {
                        Default = q.DefaultValue,
                        Direction = (Direction)q.Direction,
                        Name = q.Name,
                        Type = q.Type,
                        IgnoreValueSupportCheck = q.IgnoreSupportCheck ?? false,
                    }).ToList()
                }).ToList();
            }
            catch (Exception ex)
            {
                Log.Error("GetConsolePackageVersions error:{0}", ex.Message);
                throw new NetworkErrorException(ex);
            }
        }

        /// <summary>
        /// Always false, so callers never get a console-version notification from this proxy.
        /// </summary>
        public override bool CheckVersion()
        {
            // 检查控制台版本，不再主动通知
            return false;
        }

        public override void ReportJobStepResult(JobStepResultDto req)
        {
        }

        /// <summary>
        /// 下载DGS工作流文件到指定目录
        /// </summary>
        public override async Task DownloadDgs(DownloadDgsRequest req)
        {
            // An existing file whose MD5 matches the console's hash is reused, and the download is
            // skipped. An empty or unreadable file never matches.
            PackageDownloadInfo packageInfo = null;

            // The hash check runs only when the target file already exists. RunConsoleJob puts the
            // console's PackageHashValue into job requests under the same key this branch looks
            // for.
            if (System.IO.File.Exists(req.SaveTo))
            {
                var localMd5 = GetDgsHash(req.SaveTo);
                string remoteMd5;

                // A hash passed in the custom properties avoids asking the console for one.
                if (req.CustomProperties != null && req.CustomProperties.ContainsKey("PackageHashValue"))
                {
                    remoteMd5 = req.CustomProperties["PackageHashValue"];
                }
                else
                {
                    // Fetched here only for its hash, then reused below, so a mismatch costs one
                    // console lookup, not two.
                    packageInfo = await GetPackageHashAndUri(req.PackageId, req.PackageVersionId);
                    remoteMd5 = packageInfo.HashValue;
                }

                // The comparison is ordinal and case-sensitive against the uppercase hex produced
                // by GetDgsHash. A null local hash never matches, so an empty or unreadable file
                // is downloaded again.
                if (!string.IsNullOrWhiteSpace(localMd5) && string.Equals(remoteMd5, localMd5))
                {
                    Log.Info("the cache of package version[{0}] detected", req.PackageVersionId);
                    return;
                }
                else
                {
                    Log.Warning("the hash[{0}] of package version[{1}] is not equal to the hash[{2}] of package[{3}]",
                        remoteMd5, req.PackageVersionId, req.SaveTo, localMd5);
                }
            }

            if (packageInfo == null)
            {
                packageInfo = await GetPackageHashAndUri(req.PackageId, req.PackageVersionId);
            }

            // A lookup that returns no download URL is reported with the serialized response in
            // the message.
            if (string.IsNullOrWhiteSpace(packageInfo?.DownaloadUrl))
            {
                throw new ArgumentException($"the version[{req.PackageVersionId}] of package[{req.PackageId}]" +
                    $" is not found on console, response:" + JsonConvert.SerializeObject(packageInfo));
            }

            try
            {
                // A blocking GET copied in 1 KB chunks. FileMode.Create truncates any existing
                // file first, so a download that fails midway leaves a partial file whose hash
                // will not match next time.
                var httpWebRequest = (HttpWebRequest)HttpWebRequest.Create(packageInfo?.DownaloadUrl);
                httpWebRequest.Method = "GET";
                using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                {
                    using (Stream responseStream = httpWebResponse.GetResponseStream())
                    using (Stream stream = new FileStream(req.SaveTo, FileMode.Create))
                    {
                        byte[] buffer = new byte[1024];
                        int bytesRead = responseStream.Read(buffer, 0, buffer.Length);
                        while (bytesRead > 0)
                        {
                            stream.Write(buffer, 0, bytesRead);
                            bytesRead = responseStream.Read(buffer, 0, buffer.Length);
                        }
                    };
                };

            }
            catch (Exception ex)
            {
                Log.Error("downloading package error", ex);
                // The error is logged and then rethrown unchanged.
                throw;
            }
        }

        /// <summary>
        /// Both ids must be Guid strings. Otherwise the Guid constructor throws before any call.
        /// Only a null answer is retried. An exception from the hub ends the method at once.
        /// </summary>
        private async Task<PackageDownloadInfo> GetPackageHashAndUri(string packageId, string packageVersionId)
        {
            GetPackageVersionDownloadUrlResponseDTO res = null;

            // Tries up to five times, 200 ms apart, before reporting the version as not found.
            for (var i = 0; i < 5; i++)
            {
                res = await this._client.GetPackageVersionDownloadUriAsync(new Guid(packageId), new Guid(packageVersionId));
                if (res != null)
                {
                    break;
                }

                // The delay also follows the last failed try, so five null answers take about one
                // second in delays before the error is thrown.
                await Task.Delay(200);
            }

            if (res == null)
            {
                Log.Error($"get the download url of the version[{packageVersionId}] of package[{packageId}] failed, the console response is empty");
                throw new ArgumentException($"the version[{packageVersionId}] of package[{packageId}] is not found on console, response is empty");
            }

            return new PackageDownloadInfo()
            {
                HashValue = res.HashValue,
                DownaloadUrl = res.Uri
            };
        }

        /// <summary>
        /// Returns null for a missing, empty or unreadable file. DownloadDgs treats null as no
        /// match and downloads again.
        /// </summary>
        private string GetDgsHash(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return null;
            }

            try
            {
                // The file is opened with shared read, write and delete, so hashing does not block
                // other users of it.
                using (FileStream fs = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                {
                    if (fs == null || fs.Length == 0)
                    {
                        return null;
                    }

                    using (var md5 = MD5.Create())
                    {
                        var hash = md5.ComputeHash(fs);
                        // Gives an uppercase hex MD5 with no separators.
                        return BitConverter.ToString(hash).Replace("-", "");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "calc package hash failed");
                return null;
            }
        }

        #endregion


        /// <summary>
        /// The report task is not awaited, so errors from the hub call are not seen here. The user
        /// list comes from the GetWindowsUsers callback at call time.
        /// </summary>
        public override void UpdateWindowsUser()
        {
            if (GetWindowsUsers == null)
            {
                Log.Error("GetUsers is not matched");
                return;
            }

            _client.ReportUserAsync(new ReportUserRequestDTO()
            {
                UserNames = GetWindowsUsers(),
            });
        }

        /// <summary>
        /// Called in CreateAndConnect before Connect, so the adapter already reports the managed
        /// status when the robot registers.
        /// </summary>
        private void RefreshConsoleManaged()
        {
            _consoleAdapter?.SetManagedStatus(RobotManagedStatus.Managed);
        }

        #region License
        /// <summary>
        /// For these SKUs no quota is needed, so acquire always succeeds and release does nothing.
        /// Only Enterprise_Floating talks to the console, and any other SKU is refused.
        /// </summary>
        static readonly List<string> NotAcquireLicenseTypes = new List<string>()
        {
            RpaLicenseSku.Community.ToString(),
            RpaLicenseSku.Enterprise.ToString(),
            RpaLicenseSku.Enterprise_basic.ToString(),
            RpaLicenseSku.Enterprise_pro.ToString()
        };

        /// <summary>
        /// Example: no adapter or client gives false, Community or Enterprise_pro gives true with
        /// no console call, Enterprise_Floating asks the console, and a blank or unknown SKU gives
        /// false.
        /// </summary>
        public override async Task<bool> AcquireQuota(CancellationToken token)
        {
            if (_consoleAdapter == null || _client == null)
            {
                return false;
            }
            var license = _consoleAdapter.ServerLicensedSku;
            if (NotAcquireLicenseTypes.Contains(license))
            {
                return true;
            }

            if (license == RpaLicenseSku.Enterprise_Floating.ToString())
            {
                var result = await _client.AcquireLicenseQuotaAsync(token);
                if (result.IsSuccess)
                {
                    // Starts the three-minute renewal loop only after the console granted the
                    // quota.
                    StartFloatingLicenseRefresh();
                    return true;
                }
                Log.Info("acquire license failed:{0}", result.ErrorCode);
                return false;
            }

            return false;
        }

        /// <summary>
        /// Consecutive renewal failures. The loop writes it, and Start and Stop reset it to 0.
        /// </summary>
        private int _refreshFailedCount;
        private CancellationTokenSource _floatingLicenseRefreshTokenSource;

        /// <summary>
        /// After a quota is acquired, it is renewed every three minutes until it is released.
        /// </summary>
        private void StartFloatingLicenseRefresh()
        {
            // The counter is reset and a new token made, then the loop is started without
            // awaiting. Its first renewal comes three minutes later.
            _refreshFailedCount = 0;
            _floatingLicenseRefreshTokenSource = new CancellationTokenSource();
            FloatingLicenseRefreshTask(_floatingLicenseRefreshTokenSource.Token);
        }

        private void StopFloatingLicenseRefresh()
        {
            _refreshFailedCount = 0;
            if ((_floatingLicenseRefreshTokenSource != null) && !_floatingLicenseRefreshTokenSource.IsCancellationRequested)
            {
                _floatingLicenseRefreshTokenSource.Cancel();
            }
        }

        /// <summary>
        /// Each iteration waits, renews, and then the finally block updates the counter. Example:
        /// fail, fail, success resets it to 0, while four failures in a row reach 4, which is above
        /// 3, and the job is stopped.
        /// </summary>
        private async Task FloatingLicenseRefreshTask(CancellationToken token)
        {
            try
            {
                var stop = false;

                while (!token.IsCancellationRequested)
                {
                    //refresh 3 min 
                    var success = false;
                    try
                    {
                        // Cancelling the token during the delay raises TaskCanceledException,
                        // which ends the loop cleanly.
                        await Task.Delay(TimeSpan.FromMinutes(3), token);
                        var result = await _client.AcquireLicenseQuotaAsync(token);
                        if (result.IsSuccess)
                        {
                            success = true;
                            // The continue still runs the finally block first, which resets the
                            // failure counter before the next wait.
                            continue;
                        }

                        Log.Warning("refresh floating license failed, error code: {0}", result.ErrorCode);
                    }
                    catch (System.Threading.Tasks.TaskCanceledException)
                    {
                        break;
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, "refresh floating license error");
                    }
                    finally
                    {
                        if (!success)
                        {
                            _refreshFailedCount++;
                        }
                        else
                        {
                            _refreshFailedCount = 0;
                        }

                        // A success resets the counter. On the fourth consecutive failure the
                        // running job is stopped with NoAvailableFloatingLicense, and refreshing
                        // ends.
                        if (_refreshFailedCount > 3)
                        {
                            Log.Warn("refresh floating license failed over 3 times");
                            // Without a bound StopJob handler the loop still ends, but no job is
                            // stopped. The abort request carries only the error code.
                            if(StopJob != null)
                            {
                                await StopJob(new AbortJobRequest()
                                {
                                    ErrorCode = (int)Velrirex.Robot.Common.ErrorCode.NoAvailableFloatingLicense
                                });
                            }

                            stop = true;
                        }
                    }
                    if (stop) break;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "[FloatingLicenseRefreshTask]unhandled error");
            }
        }

        /// <summary>
        /// Does nothing without an adapter or client, or for quota-free SKUs. For a floating
        /// licence, release errors are logged and never thrown.
        /// </summary>
        public override async Task ReleaseQuota(CancellationToken token)
        {
            if (_consoleAdapter == null || _client == null)
            {
                return;
            }
            var license = _consoleAdapter.ServerLicensedSku;
            if (NotAcquireLicenseTypes.Contains(license))
            {
                return;
            }

            if (license == RpaLicenseSku.Enterprise_Floating.ToString())
            {
                try
                {
                    await _client.ReleaseLicenseQuotaAsync(token);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "[ReleaseQuota]unhandled error");
                }
                // Refreshing stops even if the release call failed.
                StopFloatingLicenseRefresh();
            }
        }
        #endregion

        #region 任务暂停

        /// <summary>
        /// Local jobs are skipped on consoles older than 1.3. Invalid ids and hub errors are logged
        /// only, so the caller never sees an exception.
        /// </summary>
        public override async Task ReportJobPausedAsync(JobPausedRequest req)
        {
            try
            {
                if (req.Source != JobSource.Console && !SupportReportLocalJob)
                {
                    return;
                }

                if (!Guid.TryParse(req.JobId, out var runInstanceId))
                {
                    throw new ArgumentException("JobId cannot convert to runinstanceId");
                }

                if (!Guid.TryParse(req.SourceJobId, out var consoleJobId))
                {
                    throw new ArgumentException("SourceJobId cannot convert to consoleJobId");
                }

                if (!Guid.TryParse(RobotId, out var robotId))
                {
                    throw new ArgumentException("RobotId cannot convert to guid robotId");
                }
                var reqDto = new RobotPausedRequestDTO()
                {
                    JobId = consoleJobId,
                    RunInstanceId = runInstanceId,
                    RobotId = robotId
                };
                await _client.ReportPausedAsync(reqDto);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "ReportJobPausedAsync failed");
            }
        }

        /// <summary>
        /// Mirrors ReportJobPausedAsync with the resume DTO: the same id checks, and every failure
        /// logged rather than thrown.
        /// </summary>
        public override async Task ReportJobResumedAsync(JobResumedRequest req)
        {
            try
            {
                if (req.Source != JobSource.Console && !SupportReportLocalJob)
                {
                    return;
                }

                if (!Guid.TryParse(req.JobId, out var runInstanceId))
                {
                    throw new ArgumentException("JobId cannot convert to runinstanceId");
                }

                if (!Guid.TryParse(req.SourceJobId, out var consoleJobId))
                {
                    throw new ArgumentException("SourceJobId cannot convert to consoleJobId");
                }

                if (!Guid.TryParse(RobotId, out var robotId))
                {
                    throw new ArgumentException("RobotId cannot convert to guid robotId");
                }
                var reqDto = new RobotResumedRequestDTO()
                {
                    JobId = consoleJobId,
                    RunInstanceId = runInstanceId,
                    RobotId = robotId
                };
                await _client.ReportResumedAsync(reqDto);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "ReportJobResumedAsync failed");
            }
        }

        #endregion

        #region 冒充  token

        /// <summary>
        /// Invalid ids are checked before the try, so ArgumentException reaches the caller. A
        /// refused answer throws InvalidTokenException, an InvalidAccessToken hub error returns
        /// null, and other hub errors propagate.
        /// </summary>
        public override async Task<ImpersonationTokenModel> AcquireImpersonationToken(AcquireImpersonationTokenRequest req,
            CancellationToken token)
        {
            if (!Guid.TryParse(req.JobId, out var instanceId)
                || !Guid.TryParse(req.UserId, out var userId))
            {
                throw new ArgumentException($"jobid or userid invalid, jobId:{req.JobId}, userId:{req.UserId}");
            }

            try
            {
                var response = await this._client.AcquireImpersonationToken(new AcquireImpersonationTokenRequestDTO()
                {
                    RunInstanceId = instanceId,
                    UserId = userId
                }, token);

                if (!response.IsSuccess)
                {
                    Log.Error("acquire impersonation token error: {0}", response.ErrorCode.ToString());

                    throw new Exceptions.InvalidTokenException();
                }
                return new ImpersonationTokenModel()
                {
                    ExpireIn = response.ExpiresIn,
                    JobId = req.JobId,
                    Token = response.ImpersonationToken
                };
            }
            catch (RobotHubException ex) when (ex.ErrorCode == RobotHubExceptionCode.InvalidAccessToken)
            {
                return null;
            }
        }

        #endregion

        #region Sync

        /// <summary>
        /// On consoles older than 1.3 nothing is sent and no heartbeat is triggered. Failures,
        /// including from the heartbeat trigger, are logged only.
        /// </summary>
        public override async Task SyncConfig(SyncConfigRequest model, CancellationToken token)
        {
            try
            {
                if (!SupportSyncVersion)
                {
                    Log.Warn("current api version is not support sync configuration");
                    return;
                }
                await _client.SyncConfigurationAsync(GetConfigReq(model), token);
                // Sends a heartbeat right away so the console reloads the new configuration.
                InternalTriggerHeartbeat();//立即heatbeat通知console刷新config
            }
            catch (Exception ex)
            {
                Log.Error(ex, "SyncConfig error");
            }
        }

        /// <summary>
        /// Several fields are renamed on the way: STARTUP becomes RunOnStartup, ConsoleSessionHold
        /// becomes UnlockScreenWhenExecuting, and VideoStorageMaxG becomes VideoRetainSize. The
        /// last update time is converted to UTC, and a user id that is not a Guid becomes null.
        /// </summary>
        private SyncConfigurationRequestDTO GetConfigReq(SyncConfigRequest request)
        {
            var currentData = request.Config;
            return new SyncConfigurationRequestDTO
            {
                EnableLogCleaning = currentData.EnableLogStorageByDay,
                EnableProgressNotice = currentData.EnableProgressNotice,
                EnableVideoCleaningByDays = currentData.EnableVideoStorageByDay,
                EnableVideoCleaningBySize = currentData.EnableVideoStorageBySize,
                LastModifiedAtUTC = new DateTimeOffset(currentData.LastUpdateTime.ToUniversalTime()),
                LogRetainDays = currentData.LogStorageMaxDay,
                MinimizeWhenExecuting = currentData.MinimizeWhenExecuting,
                EnableErrorLogScreenshot = currentData.EnableErrorLogScreenshot,
                EnablePipShareClipboard = currentData.EnablePipShareClipboard,
                PrimaryScreenResolution = currentData.PrimaryScreenResolution,
                RdpSessionHold = currentData.RdpSessionHold,
                RunOnStartup = currentData.STARTUP,
                UnlockPassword = currentData.UnlockPassword,
                UnlockScreenWhenExecuting = currentData.ConsoleSessionHold,
                UnlockUserName = currentData.UnlockUserName,
                VideoRetainDays = currentData.VideoStorageMaxDay,
                VideoRetainSize = currentData.VideoStorageMaxG,
                LastModifiedBy = Guid.TryParse(request.User?.UserId, out Guid userId) ? (Guid?)userId : null,
                LastModifiedByName = request.User?.UserName,
                ConfigId = currentData.ConfigId
            };
        }

        /// <summary>
        /// Schedule ids are sent as strings and next run times as UTC offsets. Disabled schedules
        /// and those with no next run are left out, so a list of only such schedules sends an empty
        /// list.
        /// </summary>
        public override async Task SyncTaskScheduler(List<TaskScheduler> tasks, CancellationToken token)
        {
            try
            {
                if (!SupportSyncVersion)
                {
                    Log.Warn("current api version is not support sync taskschedulers");
                    return;
                }

                // Only enabled schedules that have a next run time are synced. A null task list
                // sends null.
                var taskDtos = tasks?.Where(p => p.Enabled && p.NextRunTime != null)
                        .Select(p => new RobotLocalTaskSchedulerDTO()
                        {
                            Name = p.Name,
                            NextFileTime = new DateTimeOffset(p.NextRunTime.Value.ToUniversalTime()),
                            PackageName = p.PackageName,
                            RobotTaskSchedulerId = p.Id.ToString()
                        })?.ToList();

                await _client.SyncRobotLocalTaskScheduler(new SyncRobotLocalTaskSchedulerRequestDTO()
                {
                    TaskSchedulers = taskDtos
                }, token);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "SyncTaskScheduler error");
            }
        }

        /// <summary>
        /// A null request uses a limit of 20 and no lower time bound. Next run times are converted
        /// to local time, and every failure, like an old console, returns an empty list.
        /// </summary>
        public override async Task<List<GlobalTaskSchedulerModel>> QueryConsoleTaskScheduler(QueryConsoleTaskSchedulerRequest req, CancellationToken token)
        {
            try
            {
                if (!SupportSyncVersion)
                {
                    Log.Warn("current api version is not support query console taskschedulers");
                    return Enumerable.Empty<GlobalTaskSchedulerModel>().ToList();
                }

                var tasks = await _client.QueryConsoleTaskSchedulers(new QueryConsoleTaskSchedulerRequestDTO
                {
                    Limit = req?.Limit ?? 20,
                    MinTime = req?.MinTime != null ? new DateTimeOffset(req.MinTime.ToUniversalTime()) : (DateTimeOffset?)null,

                }, token);

                if (tasks == null || !tasks.Any())
                {
                    return Enumerable.Empty<GlobalTaskSchedulerModel>().ToList();
                }
                return tasks.Select(p => new GlobalTaskSchedulerModel()
                {
                    Id = p.Id,
                    Name = p.Name,
                    NextRunTime = p.NextRunTime.LocalDateTime,
                    PackageName = p.PackageName,
                    WorkflowName = p.WorkflowName,
                    Source = TaskSchedulerSource.Console,
                    Url = p.Url
                }).ToList();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "QueryConsoleTaskScheduler error");
                return Enumerable.Empty<GlobalTaskSchedulerModel>().ToList();
            }
        }

        #endregion

        #region  UploadVideo

        /// <summary>
        /// Returns the video's file name on success and null on an invalid job id or a failed
        /// upload. ExtraData must not be null, since it is read without a check. Other failures are
        /// rethrown after saving progress.
        /// </summary>
        public override async Task<string> UploadVideoFile(UploadFileModel model)
        {
            UploadProgressData data = null;
            try
            {
                if (!Guid.TryParse(model.JobId, out Guid instanceId))
                {
                    Log.Error("[V4]UploadVideoFile job[{0}] id could not convert to guid", model.JobId);
                    return null;
                }

                // The file name, not a generated id, names the uploaded object and is what callers
                // record as the video id.
                string videoId = Path.GetFileName(model.FileFullName);
                bool uploadResult;
                // Opened with shared read and write through GetFileStream, so a file another
                // process still holds open can be read.
                using (FileStream fs = GetFileStream(model.FileFullName))
                {
                    MultiUploadSasUri result;

                    // Consoles at version 1.8 or later get the V2 upload URI, which can resume
                    // through IsNewFile. Older consoles use the plain request.
                    if (SupportUploadFileV2Async)
                    {
                        result = await this._client.GetUploadUriAsyncV2(new GetUploadUriAsyncV2RequestDTO()
                        {
                            FileName = videoId,
                            FileSize = fs.Length,
                            RunInstanceId = instanceId,
                            IsNewFile = model.IsNewFile
                        });
                    }
                    else
                    {
                        result = await this._client.GetUploadUriAsync(videoId, fs.Length, instanceId);
                    }
                    // Only the first attempt counts as a new file. A retry reuses the upload
                    // session.
                    if (model.IsNewFile) model.IsNewFile = false;

                    // Saved progress from an earlier failed attempt is restored, so the upload
                    // continues instead of starting over.
                    if (model.ExtraData.ContainsKey("Progress"))
                    {
                        data = JsonConvert.DeserializeObject<UploadProgressData>(model.ExtraData["Progress"]);
                    }
                    else
                    {
                        data = new UploadProgressData(result);
                    }

                    // Resumes from restored progress when present. The freshly requested URI
                    // result is still passed to the upload tool alongside it.
                    uploadResult = await UploadFileStreamToStorage(RobotServiceApiUrl, videoId, result, fs, data);
                }

                //remove File ;
                DeleteUploadVideoFile(uploadResult, model.FileFullName, model.JobId);

                // The local file has already been deleted by the time a successful name is
                // returned.
                return uploadResult ? videoId : null;
            }
            catch (Exception ex)
            {
                // On failure the progress is saved back into ExtraData for the next retry, but
                // only with V2 uploads.
                if (data != null && SupportUploadFileV2Async)
                {
                    try
                    {
                        model.ExtraData["Progress"] = JsonConvert.SerializeObject(data);
                    }
                    catch (Exception serEx)
                    {
                        Log.Error(serEx, "set progress failed");
                    }
                }
                Log.Error(ex, $"UploadVideo:{model.FileFullName} failed");
                // SignalR connection errors are turned into NetworkErrorException so callers can
                // tell a network loss apart from other errors.
                if (ExceptionConverter.IsSignalRConnectionError(ex))
                {
                    // Connection failures are converted into a NetworkErrorException that carries
                    // no inner exception. Everything else is rethrown as is.
                    throw new NetworkErrorException();
                }

                throw;
            }
        }

        /// <summary>
        /// An invalid job id is logged and ignored, but a hub failure is logged and rethrown to the
        /// caller.
        /// </summary>
        public override async Task UpdateJobVideoResultAsync(string jobId, string videoId)
        {
            if (!Guid.TryParse(jobId, out Guid instanceId))
            {
                Log.Error("[V4]UpdateJobVideoResultAsync job[{0}] id could not convert to guid", jobId);
                return;
            }
            try
            {
                await _client.UpdateRunInstanceVideoId(instanceId, videoId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, $"UpdateJobVideoResultAsync:{videoId} failed");
                throw;
            }
        }
        /// <summary>
        /// The local video is deleted only after a successful upload. A delete error is logged and
        /// does not fail the upload.
        /// </summary>
        private void DeleteUploadVideoFile(bool uploadResult, string videoPath, string jobId)
        {
            try
            {
                if (uploadResult && System.IO.File.Exists(videoPath))
                {
                    System.IO.File.Delete(videoPath);
                    Log.Debug($"job [{jobId}] DeleteUploadVideoFile:{videoPath} succeed");
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, $"job [{jobId}] DeleteUploadVideoFile:{videoPath} failed");
            }
        }


        #endregion

        /// <summary>
        /// Single-stream upload used by UploadLogFile. Failures are reported through the callback
        /// rather than by exceptions.
        /// </summary>
        private async Task<bool> UploadFileStreamToStorage(string baseUrl, string fileName, UploadSasUri uploadUri, Stream fs)
        {
            var uploadSuccess = true;

            // RobotServiceApiUrl is null once _connectionConfig is cleared, and the Uri
            // constructor then throws. The callers' catch blocks turn that into false, null, or a
            // rethrow.
            var service = new Uri(baseUrl);
            var uploadTokenInfo = new UploadTokenInfo();
            // The token is fetched through the hub each time the tool asks for one, not cached
            // here.
            uploadTokenInfo.GetToken = async () => await GetToken();
            uploadTokenInfo.CompanyId = _consoleAdapter?.CompanyId;
            uploadTokenInfo.DepartmentId = _consoleAdapter?.DepartmentId;

            // Any failed HTTP response is logged, and the overall result latches to false. The
            // callback's return value tells the tool whether to continue.
            var uploadSasTool = new UploadSasTool(service, uploadTokenInfo, async (total, done, task, re) =>
            {
                if (!re.IsSuccessStatusCode)
                {
                    await HandleResponseError(fileName, re);
                }
                // A latch: once a response fails, the result stays false. Example: responses of
                // 200, 500 and 200 give false, and the callback answers false from the failed
                // response onward.
                uploadSuccess &= re.IsSuccessStatusCode;
                return uploadSuccess;
            }, 3);

            await uploadSasTool.UploadStreamAsync(uploadUri, fs, false);


            return uploadSuccess;
        }

        /// <summary>
        /// Reading the response body can fail too. That error is logged and not thrown, so the
        /// upload callback continues.
        /// </summary>
        private async Task HandleResponseError(string fileName, HttpResponseMessage response)
        {
            try
            {
                Log.Error($"Upload file:{fileName} failed! StatusCode:{response.StatusCode}");
                string content = await response.Content.ReadAsStringAsync();
                Log.Error("Response: " + response.ReasonPhrase + Environment.NewLine + "Content: " + content);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "handle response error");
            }
        }

        /// <summary>
        /// Multipart upload used for videos and screenshots. A null or empty URI list returns false
        /// without touching the stream. CancellationToken.None means the upload cannot be cancelled
        /// from here.
        /// </summary>
        private async Task<bool> UploadFileStreamToStorage(string baseUrl, string fileName, MultiUploadSasUri uploadUri, FileStream fs, Dto.UploadProgressData progress)
        {
            var uploadSuccess = true;
            if (uploadUri?.Uris == null)
            {
                Log.Warning("the MultiUploadSasUri.Uris is null");
                return false;
            }

            if (!uploadUri.Uris.Any())
            {
                Log.Warning("the MultiUploadSasUri.Uris is empty");
                return false;
            }

            var service = new Uri(baseUrl);
            var uploadTokenInfo = new UploadTokenInfo();
            uploadTokenInfo.GetToken = async () => await GetToken();
            uploadTokenInfo.CompanyId = _consoleAdapter?.CompanyId;
            uploadTokenInfo.DepartmentId = _consoleAdapter?.DepartmentId;

            // In multipart uploads a failed part throws, which aborts the upload and reaches
            // UploadVideoFile's catch.
            var uploadSasTool = new UploadSasTool(service, uploadTokenInfo, async (total, done, task, re) =>
            {
                if (!re.IsSuccessStatusCode)
                {
                    await HandleResponseError(fileName, re);
                    // EnsureSuccessStatusCode throws HttpRequestException, so the latch below only
                    // ever sees successful responses in this callback.
                    re.EnsureSuccessStatusCode();
                }
                uploadSuccess &= re.IsSuccessStatusCode;
                return uploadSuccess;
            }, 3);


            await uploadSasTool.UploadStreamByMultiPartAsync(uploadUri, fs, progress, CancellationToken.None);


            return uploadSuccess;
        }

        /// <summary>
        /// This is the HubUrl from the connection string.
        /// </summary>
        public string RobotServiceApiUrl { get => _connectionConfig?.RobotServerUrl; }

        public static string GetRobotInstallerDownloadUrl(string serviceUrl, Sku sku)
        {
            return string.Format(serviceUrl + GetInstallerDownloadUrl, sku == Sku.Community ? "Community" : "Enterprise");
        }

        public override string GetNewVersionDownloadUrl()
        {
            try
            {
                // Combines ApiBaseUrl, the scheme, host and non-default port of HubUrl, with the
                // ConsoleSku stored by Bind. Any exception is logged and gives null.
                return GetRobotInstallerDownloadUrl(this.ApiBaseUrl, base.ConsoleSku);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "GetNewVersionDownloadUrl error");
                return null;
            }
        }

        #region Callbacks

        /// <summary>
        /// used for console to update robot resource info
        /// </summary>
        /// <returns></returns>
        private HeartbeatHardwareResource GetResource()
        {
            // The float readings are cast to int, which truncates, so 37.9% CPU becomes 37. An
            // exception leaves the fields already set and the remaining ones at their defaults.
            var resource = new HeartbeatHardwareResource();
            try
            {
                resource.CpuPercent = (int)SystemInfoProvider.ProcessorUsage;
                resource.MemoryPercent = (int)SystemInfoProvider.MemoryUsage;
                resource.Io_write = (int)SystemInfoProvider.IoWriteUsage;
                resource.Io_read = (int)SystemInfoProvider.IoReadUsage;
                resource.Network_down = (int)SystemInfoProvider.NetworDownUsage;
                resource.Network_up = (int)SystemInfoProvider.NetworUpUsage;
                resource.MemoryUsageDetail = SystemInfoProvider.MemoryUsageDetails;
                resource.HardwareDiskTotalUsageDetails = SystemInfoProvider.HardwareDiskTotalUsageDetails;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Get resource of computer error");
            }

            return resource;
        }

        /// <summary>
        /// Reports an unlocked console when no session callback is set or the state is unknown.
        /// </summary>
        private async Task<RobotClientSessionState> GetClientSessionState()
        {
            if (this.GetSessionState == null)
            {
                return RobotClientSessionState.ConsoleUnlocked;
            }
            switch (await this.GetSessionState())
            {
                case SessionState.Locked:
                    return RobotClientSessionState.ConsoleLocked;
                case SessionState.Unlocked:
                    return RobotClientSessionState.ConsoleUnlocked;
                case SessionState.RDPSession:
                    return RobotClientSessionState.RDPSession;
                default:
                    return RobotClientSessionState.ConsoleUnlocked;
            }
        }

        /// <summary>
        /// Pushes the licence marker, the configuration id and time, and the current job into the
        /// adapter before each heartbeat.
        /// </summary>
        private void RefreshHeartbeatData()
        {
            _consoleAdapter?.SetClientLicensedSku(IsLocalActivated ? "LocalActivated" : null);

            // The configuration callback is optional. A null configuration leaves whatever id and
            // time the adapter already held.
            if (this.GetRobotConfig != null)
            {
                var c = this.GetRobotConfig();
                if (c != null)
                {
                    _consoleAdapter?.SetConfigurationInfo(c.ConfigId, new DateTimeOffset(c.LastUpdateTime.ToUniversalTime()));
                }
            }

            GetClientSessionState().GetAwaiter().GetResult();
            // This refresh also runs from Connect and InternalTriggerHeartbeat, so the two
            // sightings UpdateCurrentJobId needs can come from any mix of those calls, not only
            // heartbeat ticks.
            UpdateCurrentJobId();
        }

        /// <summary>
        /// A job change is applied only after it has been seen on two consecutive heartbeats. The
        /// first sighting just arms _nextTrigger, which damps brief status flickers.
        /// </summary>
        private void UpdateCurrentJobId()
        {
            try
            {
                // Takes the first job in a started-but-not-finished status. With no GetRunningJob
                // callback, or no such job, job is null and the robot counts as idle.
                var job = GetRunningJob?.Invoke()?.FirstOrDefault(p =>
                    JobConsts.StartedButNotFinishedStatuses.Contains(p.Status));

                // This compares the cached id with the current running job. A null job id means no
                // job is running.
                if (!string.Equals(_currentJobId, job?.Id))
                {
                    // Example: the cached id is A and the job ends. The first refresh only arms
                    // the trigger. The second sets the id to null, tells the adapter no instance
                    // is running, and forces a heartbeat.
                    if (_nextTrigger)
                    {
                        _currentJobId = job?.Id;
                        var runInstanceId = job?.Id == null ? (Guid?)null : new Guid(job?.Id);
                        // True only for a running job whose source is not the console. Idle
                        // reports false.
                        var isRunningNonConsoleJob = job != null && job?.Source != JobSource.Console;
                        Log.Info("current runinstance changed by trigger now:{0} - {1}", runInstanceId, isRunningNonConsoleJob);
                        _consoleAdapter?.SetRunInstanceId(runInstanceId, isRunningNonConsoleJob);
                        _consoleAdapter?.TriggerHeartbeat();
                        _nextTrigger = false;
                    }
                    else
                    {
                        // The first sighting of a difference arms the trigger, and nothing is
                        // pushed yet.
                        _nextTrigger = true;
                    }
                }
                else
                {
                    // The id already matches, for example because UpdateRunningState changed it
                    // directly. A pending trigger still pushes the current state once and then
                    // disarms.
                    if (_nextTrigger)
                    {
                        var runInstanceId = job?.Id == null ? (Guid?)null : new Guid(job?.Id);
                        var isRunningNonConsoleJob = job != null && job?.Source != JobSource.Console;
                        Log.Info("current runinstance changed by trigger next:{0} - {1}", runInstanceId, isRunningNonConsoleJob);
                        _consoleAdapter?.SetRunInstanceId(runInstanceId, isRunningNonConsoleJob);
                        _consoleAdapter?.TriggerHeartbeat();
                        _nextTrigger = false;
                    }
                }

            }
            catch (Exception e)
            {
                Log.Error(e, "update current job id error");
            }
        }

        /// <summary>
        /// Unlike UpdateCurrentJobId, this applies the new job at once and forces a heartbeat, so
        /// the console sees job start and finish without waiting for the two-tick confirmation.
        /// </summary>
        private void UpdateRunningState(string runInstanceId, bool isRunningNonConsoleJob)
        {
            // Called from ReportJobStart with the new job and from ReportJobResult with null.
            if (_currentJobId != runInstanceId)
            {
                Log.Info("current runinstance changed by runningstate update now:{0} - {1}", runInstanceId, isRunningNonConsoleJob);
            }
            _currentJobId = runInstanceId;
            // runInstanceId must be null or a valid Guid string. Anything else throws here.
            var instanceId = _currentJobId == null ? (Guid?)null : new Guid(_currentJobId);
            _consoleAdapter?.SetRunInstanceId(instanceId, isRunningNonConsoleJob);
            _consoleAdapter?.TriggerHeartbeat();
        }

        /// <summary>
        /// The connection check comes first, then the adapter refresh, then one aging pass over the
        /// duplicate-job list per call.
        /// </summary>
        protected override async Task Heartbeat()
        {
            await CheckConnectionAndReconnect();

            RefreshHeartbeatData();
            IdempotentClean();
        }

        #endregion

        #region hidden method

        /// <summary>
        /// Built fresh on each read, so every Connect registers with the current license text and
        /// robot version.
        /// </summary>
        private RobotRegisterRequestDTO RegisterRequest =>
            new RobotRegisterRequestDTO() { License = GetLicenseRaw(), RobotVersion = RobotVersion };

        /// <summary>
        /// Set by the connection check or BeginReconnect, and cleared by a successful Connect or
        /// after an unbind.
        /// </summary>
        bool _isNeedReconnect = false;

        /// <summary>
        /// Runs on each heartbeat tick. The first tick that sees a dead connection only sets the
        /// flag. The next tick stops any half-open connection and reconnects, so at least one tick
        /// passes between detection and retry.
        /// </summary>
        private async Task CheckConnectionAndReconnect()
        {
            try
            {
                if (_isNeedReconnect)
                {
                    // 1. 如果处于已连接状态
                    //   - 关闭
                    // 2. 执行连接
                    if (_client?.State == HubConnectionState.Connecting
                        || _client?.State == HubConnectionState.Connected)
                    {
                        // Reconnecting reuses the existing client and adapter. Unlike
                        // CreateAndConnect, nothing is rebuilt, so handlers stay attached.
                        await _client.StopAsync();
                    }
                    await Connect();
                    // The flag is cleared only after Connect succeeds. A failed attempt leaves it
                    // set, so the next tick tries again.
                    _isNeedReconnect = false;
                }
                else
                {
                    // Uses IsConnected, so a hub that still reports Connected but has gone ten
                    // intervals without a heartbeat also schedules a reconnect.
                    if (!IsConnected())
                    {
                        Log.Info("[v4] detect disconnected, will reconnect");
                        _isNeedReconnect = true;
                    }
                }

            }
            catch (RobotHubException hubex)
            {
                // Error codes in UnbindErrorCode mean the binding itself is no longer valid. The
                // robot is unbound and retrying stops instead of repeating forever.
                if (IsNeedUnbind(hubex.ErrorCode))
                {
                    Log.Error(hubex, "[v4] reconnect business error, stop reconnect and unbind");
                    // Unbind clears the client and configuration, and the flag is cleared
                    // afterwards so the next tick does not try again.
                    Unbind();
                    _isNeedReconnect = false;
                }
                else
                {
                    Log.Error(hubex, "[v4] reconnect business error");
                }

            }
            catch (Exception ex)
            {
                Log.Error(ex, "[v4] reconnect error");
                // Other failures are logged and the flag stays set, so the reconnect is retried on
                // the next heartbeat.
                return;
            }
        }

        /// <summary>
        /// Returns false when this run instance is already tracked, so a job the console sends
        /// twice starts only once.
        /// </summary>
        private bool IdempotentCheck(string runInstanceId)
        {
            // The lookup and insert happen under one lock, so two deliveries of the same id
            // arriving together cannot both pass.
            lock (_jobListLock)
            {
                if (_idempotentJobList.ContainsKey(runInstanceId))
                {
                    return false;
                }
                _idempotentJobList.Add(runInstanceId, 0);
            }
            return true;
        }

        /// <summary>
        /// Each heartbeat ages every entry by one. An entry is removed on the second tick after it
        /// was added, so duplicates are rejected for roughly one to two heartbeat intervals.
        /// </summary>
        private void IdempotentClean()
        {
            try
            {
                lock (_jobListLock)
                {
                    // Iterates over a copy of the keys, because removing from the dictionary while
                    // enumerating it directly would throw. Example: an id added with 0 becomes 1
                    // on the next clean and is removed on the one after.
                    foreach (var item in _idempotentJobList.Keys.ToList())
                    {
                        if (_idempotentJobList[item] >= 1)
                        {
                            _idempotentJobList.Remove(item);
                            continue;
                        }
                        _idempotentJobList[item] += 1;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "idempotent remove error");
            }
        }

        /// <summary>
        /// Depends only on the last non-empty SKU from ServerSkuChanged, not on the SKU the adapter
        /// currently holds.
        /// </summary>
        public override bool IsLicensed()
        {
            return !string.IsNullOrWhiteSpace(_lastSku);
        }
        #endregion

        /// <summary>
        /// Cancels the connect token, stops the client and disposes it. Each step's failure is
        /// logged and does not stop the next one.
        /// </summary>
        public override void Dispose()
        {
            // Cancelling this source aborts a connect that is still in progress, since Connect
            // passes its token to StartAsync.
            try
            {
                if (_cancellationTokenSource != null)
                {
                    if (!_cancellationTokenSource.IsCancellationRequested)
                    {
                        _cancellationTokenSource.Cancel();
                    }
                }

                // Blocks until the client has stopped. A failure here is logged and disposal still
                // follows.
                this._client?.StopAsync().GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "client stop failed");
            }

            try
            {
                // The client reference is cleared only if disposal succeeds.
                this._client?.DisposeAsync().GetAwaiter().GetResult();
                this._client = null;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "client dispose failed");
            }


            base.Dispose();
        }


        #region Pause and resume

        /// <summary>
        /// Fire-and-forget variant. Without a bound PauseJob handler the request is logged and the
        /// console gets no reply.
        /// </summary>
        private async Task ConsolePauseJob(PauseJobRequest req, CancellationToken token)
        {
            if (PauseJob == null)
            {
                Log.Error("PauseJob event is not bound");
                return;
            }
            await PauseJob(req);
        }

        /// <summary>
        /// Every sync pause is answered with its message id. Any pause failure is reported as
        /// RobotNotSupport.
        /// </summary>
        private async Task InternalPauseJobSync(PauseJobRequest req, Guid messageId, CancellationToken token)
        {
            // Without a bound handler the method returns before building a reply, so nothing is
            // sent for this message id.
            if (PauseJob == null)
            {
                Log.Error("PauseJob event is not bound");
                return;
            }

            var result = new ReportPauseResultSyncRequestDTO()
            {
                MessageId = messageId
            };

            try
            {
                await PauseJob(req);
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                result.ErrorCode = ReportPauseResultSyncRequestDTO.PauseResultSyncErrorCode.RobotNotSupport;
            }

            try
            {
                await _client.ReportPauseResultSync(result, token);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "report pause result failed");
            }
        }

        /// <summary>
        /// Mirrors InternalPauseJobSync: no reply when ResumeJob is unbound, and any handler
        /// failure is reported as RobotNotSupport.
        /// </summary>
        private async Task InternalResumeJobSync(ResumeJobRequest req, Guid messageId, CancellationToken token)
        {
            if (ResumeJob == null)
            {
                Log.Error("ResumeJob event is not bound");
                return;
            }
            var result = new ReportResumeResultSyncRequestDTO()
            {
                MessageId = messageId
            };

            try
            {
                await ResumeJob(req);
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                result.ErrorCode = ReportResumeResultSyncRequestDTO.ResumeResultSyncErrorCode.RobotNotSupport;
            }

            try
            {
                await _client.ReportResumeResultSync(result, token);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "report resume result failed");
            }
        }

        /// <summary>
        /// Fire-and-forget resume. Without a bound ResumeJob handler the request is only logged.
        /// </summary>
        private async Task ConsoleResumeJob(ResumeJobRequest req, CancellationToken token)
        {
            if (ResumeJob == null)
            {
                Log.Error("ResumeJob event is not bound");
                return;
            }
            await ResumeJob(req);
        }

        /// <summary>
        /// Called after each Connect. Only a console-sourced job in Pausing or Paused is
        /// considered. The hub calls are started without awaiting, so their failures do not reach
        /// the catch below.
        /// </summary>
        private void TryReportPausedOrRunningJobSatusToConsole()
        {
            try
            {
                var job = GetRunningJob?.Invoke()?.FirstOrDefault(p =>
                    p.Status == JobStatus.Pausing || p.Status == JobStatus.Paused);
                if (job != null && job.Source == JobSource.Console)
                {
                    if (!Guid.TryParse(job.Id, out var runInstanceId))
                    {
                        throw new ArgumentException("JobId cannot convert to runinstanceId");
                    }

                    if (!Guid.TryParse(job.SourceJobId, out var consoleJobId))
                    {
                        throw new ArgumentException("SourceJobId cannot convert to consoleJobId");
                    }

                    if (!Guid.TryParse(RobotId, out var robotId))
                    {
                        throw new ArgumentException("RobotId cannot convert to guid robotId");
                    }

                    if (job.Status == JobStatus.Paused)
                    {
                        _client.ReportPausedAsync(new RobotPausedRequestDTO()
                        {
                            RunInstanceId = runInstanceId,
                            JobId = consoleJobId,
                            RobotId = robotId
                        });
                    }

                    if (job.Status == JobStatus.Pausing)
                    {
                        _client.ReportResumedAsync(new RobotResumedRequestDTO()
                        {
                            RunInstanceId = runInstanceId,
                            JobId = consoleJobId,
                            RobotId = robotId
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "TryReportPausedOrRunningJobSatusToConsole failed");
            }

        }

        #endregion

        #region 工具 and init

        /// <summary>
        /// This proxy always identifies as a v4 console.
        /// </summary>
        public override ConsoleVersion Version
        {
            get
            {
                return ConsoleVersion.V4;
            }
        }

        /// <summary>
        /// 视频异步上传支持的最低console版本
        /// </summary>
        public override bool SupportUploadVideoAsync
        {
            get
            {
                // Comparing with true turns the null result from a missing adapter into false.
                return _consoleAdapter?.VersionCheck(SupportUploadVideoAsyncVersion) == true;
            }
        }

        /// <summary>
        /// 失去连接后，于启动时向控制台发送上报本机正在执行的任务的状态支持的最低console版本
        /// </summary>
        private bool SupportReportLocalJob
        {
            get
            {
                return _consoleAdapter?.VersionCheck(_supportReportLocalJobVersion) == true;
            }
        }

        private bool SupportSyncVersion
        {
            get
            {
                return _consoleAdapter?.VersionCheck(_supportSyncVersion) == true;
            }
        }

        private bool SupportJobStatusAborted
        {
            get
            {
                return _consoleAdapter?.VersionCheck(_supportJobStatusAbortedVersion) == true;
            }
        }

        public override bool SupportLogFileUpload
        {
            get
            {
                return _consoleAdapter?.VersionCheck(_supportLogFileUploadVersion) == true;
            }
        }

        /// <summary>
        /// Drops the port only when it is the scheme's default, so http on 80 or https on 443 gives
        /// scheme and host alone, while http on 443 keeps the port. A missing or unparsable HubUrl
        /// gives null.
        /// </summary>
        public override string ApiBaseUrl
        {
            get
            {
                try
                {
                    if (_connectionConfig?.RobotServerUrl == null)
                    {
                        return null;
                    }
                    var service = new Uri(_connectionConfig?.RobotServerUrl);
                    if ((service.Port == 80 && string.Equals("http", service.Scheme, StringComparison.OrdinalIgnoreCase)) ||
                        (service.Port == 443 && string.Equals("https", service.Scheme, StringComparison.OrdinalIgnoreCase)))
                    {
                        return $"{service.Scheme}://{service.Host}";
                    }
                    return $"{service.Scheme}://{service.Host}:{service.Port}";
                }
                catch
                {
                    return null;
                }
            }
        }

        private bool SupportHeartbeatV2Async
        {
            get
            {
                // Read by ReportMachineInfoAsync to decide whether the device-info report is also
                // sent.
                return _consoleAdapter?.VersionCheck(SupportHeartbeatV2AsyncVersion) == true;
            }
        }

        private bool SupportUploadFileV2Async
        {
            get
            {
                // Read twice by UploadVideoFile: once to pick the upload-URI request and once to
                // decide whether progress is saved after a failure.
                return _consoleAdapter?.VersionCheck(SupportUploadFileV2AsyncVersion) == true;
            }
        }

        /// <summary>
        /// Unlike ApiBaseUrl, the port is dropped whenever it is 80 or 443, whatever the scheme. A
        /// missing or unparsable AuthenticationUrl gives null.
        /// </summary>
        public override string SSOUrl
        {
            get
            {
                try
                {
                    if (_connectionConfig?.AuthenticationUrl == null)
                    {
                        return null;
                    }
                    var service = new Uri(_connectionConfig?.AuthenticationUrl);
                    if ((service.Port == 80 || service.Port == 443))
                    {
                        return $"{service.Scheme}://{service.Host}";
                    }
                    return $"{service.Scheme}://{service.Host}:{service.Port}";
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Called from Connect after registration, so the ids come from the adapter's registration
        /// state. With no adapter both properties are set to null.
        /// </summary>
        protected override void InitProperty()
        {
            base.InitProperty();

            SetProperty("DepartmentId", _consoleAdapter?.DepartmentId.ToString());
            SetProperty("CompanyId", _consoleAdapter?.CompanyId.ToString());
        }
        /// <summary>
        /// Reading the name syncs the base value from the adapter whenever the two differ.
        /// </summary>
        public override string RobotName
        {
            // The getter writes back to the base whenever the adapter's name differs, including a
            // null name when there is no adapter.
            get
            {
                var currentRobotName = base.RobotName;
                if (!string.Equals(currentRobotName, _consoleAdapter?.RobotName))
                {
                    base.RobotName = _consoleAdapter?.RobotName;
                }
                return base.RobotName;
            }
        }

        public override bool IsUpgrading
        {
            get => base.IsUpgrading;
            // The flag is stored locally and forwarded to the adapter. Without an adapter only the
            // local value changes.
            set
            {
                base.IsUpgrading = value;
                _consoleAdapter?.SetIsUpgrading(value);
            }
        }

        #endregion

        #region ws

        /// <summary>
        /// Asks the hub for a fresh access token on each call. The upload tools call it through
        /// UploadTokenInfo.
        /// </summary>
        public override async Task<string> GetToken()
        {
            return await _client.GetAccessTokenAsync();
        }

        /// <summary>
        /// Receives console calls and holds the heartbeat state that IsConnected reads. Replaced by
        /// each CreateAndConnect and cleared by Unbind.
        /// </summary>
        private V4ConsoleRobot _consoleAdapter;
        private SignalRBasedRobotClient _client;
        private RobotClientOptions _connectionConfig;
        /// <summary>
        /// Created by each CreateAndConnect and passed to StartAsync, so Dispose can cancel a
        /// connect that is still pending.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Builds a new adapter and client each time and wires all console callbacks before
        /// connecting. Connect failures propagate to the caller.
        /// </summary>
        private void CreateAndConnect(RobotClientOptions opts = null)
        {
            _cancellationTokenSource = new CancellationTokenSource();
            _consoleAdapter = new V4ConsoleRobot();

            // Each console callback below is wired to a private handler, most of which forward to
            // a base-class delegate after a null check.
            _consoleAdapter.GetClientSessionState = GetClientSessionState;
            _consoleAdapter.Procedure = GetResource;
            _consoleAdapter.Logger = Microsoft.Extensions.Logging.LoggerFactory
                .Create(Velrirex.Robot.Platform.FrameworkMigration.Logging.LoggerExtensions.LoggingBuilder)
                .CreateLogger("v4console");

            _consoleAdapter.RunJob += RunConsoleJob;
            _consoleAdapter.StopJob += ConsoleStopJob;
            _consoleAdapter.PauseJob += ConsolePauseJob;
            _consoleAdapter.ResumeJob += ConsoleResumeJob;
            _consoleAdapter.PrepareRemoteDesktop += ConsolePrepareRemoteDesktop;
            _consoleAdapter.PrepareRealTimeLogUploading += ConsolePrepareRealTimeLogUploading;
            _consoleAdapter.ServerExceptionHandler += ConsoleExceptionHandler;
            _consoleAdapter.DisconnectHandler += DisconnectAsync;
            _consoleAdapter.ConsolePackagesRefreshKeyChanged += ConsolePackageUpdated;
            _consoleAdapter.UpgradeHandler += UpgradeAsync;
            // An empty SKU from a connected console means the robot was unbound on the console
            // side. Locally activated robots keep their binding.
            _consoleAdapter.ServerSkuChanged += (sender, e) =>
            {
                Log.Debug("Sku changed:" + e.OldSku + " to " + e.NewSku);

                if (IsConnected())
                {
                    if (IsBound && string.IsNullOrWhiteSpace(e.NewSku) && !IsLocalActivated)
                    {
                        Log.Info("Console has unbound the robot, local unbinding...");
                        Unbind();
                        return;
                    }

                    // Keeps the last non-empty SKU. IsLicensed depends on it.
                    if (!string.IsNullOrWhiteSpace(e.NewSku))
                        _lastSku = e.NewSku;
                }
            };
            _consoleAdapter.NotifyRefreshData += RefreshData;
            _consoleAdapter.SyncConfiguration += InternalSyncConfig;
            _consoleAdapter.ResyncConfigurationReceived += ResyncConfigurationReceived;
            _consoleAdapter.QueryJobLogs += ConsoleQueryJobLogs;
            _consoleAdapter.PauseJobSync += InternalPauseJobSync;
            _consoleAdapter.CancelJobSync += InternalCancelJobSync;
            _consoleAdapter.ResumeJobSync += InternalResumeJobSync;

            // Reparses the stored connection string when no options are given, as OnStartup does.
            var connectionConfig = opts ?? GetOptionsByConnectionString(this.ConnectionString);
            // The machine code is read from the base. Errors give null, so the connection can
            // still be attempted.
            connectionConfig.MachineCode = TryGetMachineCode();

            // Setting ConsoleProtocol=http in app settings forces long polling. A missing or
            // unreadable setting keeps the default transport.
            if (UseHttpLongpolling.Value)
            {
                connectionConfig.TransportType = HttpTransportType.LongPolling;
            }

            _client = new SignalRBasedRobotClient(connectionConfig
                , _consoleAdapter, Velrirex.Robot.Platform.FrameworkMigration.Logging.LoggerExtensions.LoggingBuilder);

            // The reconnect events only log. Reconnection is driven by the heartbeat check rather
            // than these handlers.
            _client.Reconnecting += Reconnecting;
            _client.Reconnected += Reconnected;
            _client.ClientException += ClientExceptionHandler;
            _client.Closed += Closed;

            RefreshConsoleManaged();

            // Blocks on the connect. Failures propagate to Bind or OnStartup, which decide whether
            // to downgrade, unbind or retry.
            Connect().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Declared async void to fit the event signature, so an exception from the awaited
        /// callback is not returned to the code that raised the event.
        /// </summary>
        private async void ResyncConfigurationReceived(object sender, EventArgs e)
        {
            if (ResyncConfigReceived == null)
            {
                Log.Error("ResyncConfigurationReceived is not mapped");
                return;
            }
            await ResyncConfigReceived();
        }

        /// <summary>
        /// Maps the console's configuration back into the robot's request, converting the
        /// modification time to local time, then triggers a heartbeat once the handler has
        /// finished.
        /// </summary>
        private async Task InternalSyncConfig(SyncConfigurationRequestDTO req, CancellationToken token)
        {
            if (SyncConfigReceived == null)
            {
                Log.Error("SyncConfigReceived is not mapped");
                return;
            }

            await SyncConfigReceived(new SycnConfigReceivedReq()
            {
                EnableLogCleaning = req.EnableLogCleaning,
                EnableProgressNotice = req.EnableProgressNotice,
                EnableVideoCleaningByDays = req.EnableVideoCleaningByDays,
                EnableVideoCleaningBySize = req.EnableVideoCleaningBySize,
                LogRetainDays = req.LogRetainDays,
                MinimizeWhenExecuting = req.MinimizeWhenExecuting,
                PrimaryScreenResolution = req.PrimaryScreenResolution,
                EnableErrorLogScreenshot = req.EnableErrorLogScreenshot,
                EnablePipShareClipboard = req.EnablePipShareClipboard,
                RdpSessionHold = req.RdpSessionHold,
                RunOnStartup = req.RunOnStartup,
                UnlockPassword = req.UnlockPassword,
                UnlockScreenWhenExecuting = req.UnlockScreenWhenExecuting,
                UnlockUserName = req.UnlockUserName,
                VideoRetainDays = req.VideoRetainDays,
                VideoRetainSize = req.VideoRetainSize,
                LastUpdateTime = req.LastModifiedAtUTC.LocalDateTime,
                ConfigId = req.ConfigId
            });
            InternalTriggerHeartbeat();//立即heatbeat通知console刷新config
        }

        /// <summary>
        /// Passes only the NAT host and port on to the base handler.
        /// </summary>
        private async Task ConsolePrepareRemoteDesktop(PrepareRemoteDesktopRequestDTO requestDTO, CancellationToken token)
        {
            await PrepareRemoteDesktop(new PrepareRemoteDesktopRequest
            {
                NATServerHostName = requestDTO.NATHostName,
                NATServerPort = requestDTO.NATPort
            });
        }

        /// <summary>
        /// Switches the whole log pipeline to the 500 ms window. RunConsoleJob switches it back to
        /// 1.5 s after handing off a job.
        /// </summary>
        private async Task ConsolePrepareRealTimeLogUploading(Guid runInstanceId, CancellationToken token)
        {
            await PrepareRealtimeLogUploading(runInstanceId);
        }

        private async Task ConsoleQueryJobLogs(Guid requestId, JobLogQueryDto requestDTO, CancellationToken token)
        {
            await QueryJobLogs(requestId, requestDTO);
        }

        /// <summary>
        /// Only logs. The next heartbeat check detects the closed state through IsConnected and
        /// reconnects.
        /// </summary>
        private async Task Closed(Exception arg)
        {
            await Task.Yield();
            Log.Error(arg, "connection closed");
        }


        /// <summary>
        /// Unlike ConsoleExceptionHandler and DisconnectAsync, which call Unbind themselves, this
        /// raises OnUnbindEvent and leaves the unbinding to its subscribers.
        /// </summary>
        private async Task ClientExceptionHandler(RobotHubException arg)
        {
            await Task.Yield();
            Log.Error($"Client exception-{arg.ErrorCode}:{arg.ErrorMessage}");
            if (IsNeedUnbind(arg.ErrorCode))
            {
                OnUnbindEvent?.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// Ignored while unbound. Otherwise the next heartbeat runs the reconnect branch at once,
        /// with no detection tick first.
        /// </summary>
        private void BeginReconnect()
        {
            if (IsBound)
            {
                Log.Debug("Connect retry started");
                _isNeedReconnect = true;
            }
        }

        /// <summary>
        /// Two overloads, because the hub reports codes as the enum while console messages carry
        /// plain integers.
        /// </summary>
        private static bool IsNeedUnbind(RobotHubExceptionCode errorCode)
        {
            return UnbindErrorCode.Contains((int)errorCode);
        }
        private static bool IsNeedUnbind(int errorCode)
        {
            return UnbindErrorCode.Contains(errorCode);
        }

        /// <summary>
        /// Duplicate run instance ids are ignored before the job is built, so the console's
        /// redelivery starts a job only once.
        /// </summary>
        private async Task RunConsoleJob(StartRunInstanceRequestDTO runInstance, CancellationToken token)
        {
            if (runInstance == null)
            {
                return;
            }

            if (RunJob == null)
            {
                Log.Fatal("RunJob event is not bound");
                return;
            }

            // The id has already been recorded by IdempotentCheck before the request is built, so
            // if a conversion below throws, a redelivery is still ignored until the entry ages
            // out.
            var runInstanceId = runInstance.Id.ToString();
            if (!IdempotentCheck(runInstanceId))
            {
                Log.Info("console send a duplicated job:{0}", runInstanceId);
                return;
            }

            Log.Debug("consoleapi received console job id:{0}", runInstanceId);

            // Only input arguments with a default value are passed, evaluated lazily. Video
            // recording is on unless the mode is NoRecord. An unknown video mode or timeout unit
            // throws ArgumentOutOfRangeException here, before RunJob is called.
            var request = new RunConsoleJobRequest()
            {
                ConsoleJobId = runInstance.JobId.ToString(),
                ConsoleRunInstanceId = runInstanceId,
                PackageVersionId = runInstance.PackageVersionId.ToString(),
                PackageId = runInstance.PackageId.ToString(),
                WorkflowName = runInstance.Name,
                PackageVersion = runInstance.PackageVersion,

                Arguments = runInstance.Arguments?.Where(p => p.DefaultValue != null && p.Direction == PackageVersionArgumentDirection.Input).Select(p => new Velrirex.Robot.Service.Abstractions.Entity.Argument()
                {
                    Type = p.Type,
                    Name = p.Name,
                    Value = p.DefaultValue,
                    IsRequiredEncryption = p.AssetContent?.IsRequiredEncryption ?? false,
                }),

                EnableRecordVideo = runInstance.VideoRecordMode != Velrirex.Console.ClusterServices.ExecutionService.VideoRecordMode.NoRecord,
                VideoRecordType = JobVideoRecordType.Together,
                ReportMode = GetReportMode(runInstance.VideoRecordMode),

                RunAsAdmin = runInstance.RunAsAdministrator,

                Timeout = runInstance.ExecutionTimeout == null ? null : new TimeoutSetting()
                {
                    TotalSpan = (int)runInstance.ExecutionTimeout.Value,
                    SpanType = GetTimeoutType(runInstance.ExecutionTimeoutUnit)
                },

            };

            // Who triggered the job and where it came from travel to the job as serialized custom
            // properties.
            if (runInstance.TriggeredBy != null)
            {
                request.CustomProperties.Add(
                    "ConsoleTriggeredInfo",
                    new ConsoleExecutionInfo
                    {
                        UserEmail = runInstance.TriggeredBy.Email,
                        UserName = runInstance.TriggeredBy.Name,
                        RobotId = this.RobotId,
                        RobotName = this.RobotName,
                        UserPhoneNumber = runInstance.TriggeredBy.PhoneNumber,
                        Properties = new Dictionary<string, string>()
                        {
                            {"WorkflowId", runInstance.WorkflowId?.ToString()},
                            {"DepartmentId", runInstance.DepartmentId.ToString()}
                        }
                    }.ToString());
            }

            request.CustomProperties.Add("TriggeredByUserId", runInstance.CreatedBy.ToString());
            // PackageHashValue and UploadFileLog are the keys DownloadDgs and ReportJobLog read
            // back to skip a console lookup.
            if (runInstance.PackageHashValue != null)
            {
                request.CustomProperties.Add("PackageHashValue", runInstance.PackageHashValue);
            }
            if (runInstance.UploadFileLogWhenFinish != null)
            {
                request.CustomProperties.Add("UploadFileLog", runInstance.UploadFileLogWhenFinish.Value.ToString());
            }

            await RunJob(request);
            // Once the job has been handed off, log uploading returns to the normal 1.5 s
            // batching.
            SetLogsUploadingMode(false);
        }

        /// <summary>
        /// NoRecord maps to All. Recording itself is switched off separately through
        /// EnableRecordVideo in RunConsoleJob.
        /// </summary>
        private VideoReportMode GetReportMode(VideoRecordMode videoRecordMode)
        {
            switch (videoRecordMode)
            {
                case VideoRecordMode.WithSuccessAndFailure:
                    return VideoReportMode.All;
                case VideoRecordMode.NoRecord:
                    return VideoReportMode.All;
                case VideoRecordMode.WithFailure:
                    return VideoReportMode.Failure;
                case VideoRecordMode.WithSuccess:
                    return VideoReportMode.Success;
                case VideoRecordMode.WithAbort:
                    return VideoReportMode.Abort;
                default:
                    throw new ArgumentOutOfRangeException(nameof(videoRecordMode), videoRecordMode, null);
            }
        }

        /// <summary>
        /// An unknown console timeout unit throws, which aborts the job request.
        /// </summary>
        private TimeoutSetting.Type GetTimeoutType(Velrirex.Console.DataAbstractions.WorkflowExecutionTimeout timeoutType)
        {
            switch (timeoutType)
            {
                case WorkflowExecutionTimeout.Hours:
                    return TimeoutSetting.Type.Hours;
                case WorkflowExecutionTimeout.Minutes:
                    return TimeoutSetting.Type.Minutes;
                case WorkflowExecutionTimeout.Seconds:
                    return TimeoutSetting.Type.Seconds;
                default:
                    throw new ArgumentOutOfRangeException(nameof(timeoutType), timeoutType, null);
            }
        }

        /// <summary>
        /// Fire-and-forget stop. Without a bound StopJob handler the request is only logged.
        /// </summary>
        private async Task ConsoleStopJob(AbortJobRequest req, CancellationToken token)
        {
            if (StopJob == null)
            {
                Log.Error("StopJob event is not bound");
                return;
            }

            await StopJob(req);
        }

        /// <summary>
        /// Every sync cancel is answered with its message id. Any stop failure is reported as
        /// RobotNotSupport.
        /// </summary>
        private async Task InternalCancelJobSync(AbortJobRequest req, Guid messageId, CancellationToken token)
        {
            // Like the pause and resume versions, an unbound handler means no reply is sent for
            // this message id.
            if (StopJob == null)
            {
                Log.Error("StopJob event is not bound");
                return;
            }

            var result = new ReportCancelResultSyncRequestDTO()
            {
                MessageId = messageId
            };

            try
            {
                await StopJob(req);
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                result.ErrorCode = ReportCancelResultSyncRequestDTO.CancelResultSyncErrorCode.RobotNotSupport;
            }

            try
            {
                await _client.ReportCancelResultSync(result, token);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "report cancel result failed");
            }
        }

        #endregion

        #region console invoke

        /// <summary>
        /// Connect to console, exception when failed
        /// </summary>
        /// <returns>Connect successfully</returns>
        private async Task Connect()
        {
            RefreshHeartbeatData();
            await _client.StartAsync(RegisterRequest, _cancellationTokenSource.Token);
            // A reconnect asked for before this connect succeeded is no longer needed.
            _isNeedReconnect = false;
            _consoleAdapter.TriggerHeartbeat();
            InitProperty();
            ReportMachineInfoAsync();
            TryReportPausedOrRunningJobSatusToConsole();

            Log.Debug("Connect success");
            OnConnected?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Refreshes the adapter's data first so the forced heartbeat carries the current
        /// configuration and job.
        /// </summary>
        private void InternalTriggerHeartbeat()
        {
            RefreshHeartbeatData();
            _consoleAdapter.TriggerHeartbeat();
        }

        /// <summary>
        /// Neither hub call is awaited, so the catch only sees errors thrown synchronously while
        /// the requests are built.
        /// </summary>
        private void ReportMachineInfoAsync()
        {
            try
            {
                // Device info is sent only to consoles at version 1.3 or later.
                _client.ReportMachineInfoAsync(new RobotMachineInfoRequestDTO()
                {
                    OSInfo = new OSInfo
                    {
                        MachineName = System.Environment.MachineName,
                        UserName = UserContext.WindowsUserName,
                        OSVersion = System.Environment.OSVersion.Version.ToString()
                    },
                });
                if (SupportHeartbeatV2Async)
                {
                    _client.ReportDeviceInfoAsync(new RobotDeviceInfoRequestDTO()
                    {
                        DeviceInfoRequest = new UpdateDeviceInfoRequest()
                        {
                            DeviceId = SystemInfoProvider.MachineId,
                            DeviceName = System.Environment.MachineName,
                            OperatingSystem = SystemInfoProvider.OsFriendlyName,
                            ProcessorName = SystemInfoProvider.ProcessorName,
                            IpAddress = SystemInfoProvider.IpAddress,
                            DeviceStartTime = SystemInfoProvider.MachineStartTime
                        }
                    });
                }

            }
            catch (Exception ex)
            {
                Log.Error("ReportMachineInfo failed:{0}", ex.Message);
            }
        }

        /// <summary>
        /// Only logs. The heartbeat check decides when a reconnect is needed.
        /// </summary>
        private Task Reconnected(string e)
        {
            Log.Information("Reconnected");
            return Task.CompletedTask;
        }

        private Task Reconnecting(Exception e)
        {
            Log.Information("Reconnecting");
            return Task.CompletedTask;
        }
        #endregion

        #region event

        /// <summary>
        /// On startup an already-bound robot reconnects. Fatal hub codes unbind it and throw. Other
        /// failures schedule a retry on the heartbeat.
        /// </summary>
        protected override void OnStartup(ConsoleProxyStartupConfig conf)
        {
            // A null configuration skips startup entirely, including parsing the connection
            // string.
            if (conf == null)
            {
                return;
            }

            // Parsed even when the robot is not bound, so an invalid stored string throws
            // InvalidConnectionString here either way.
            _connectionConfig = GetOptionsByConnectionString(this.ConnectionString);
            base.RobotId = _connectionConfig.ClientId;

            if (base.IsBound)
            {
                try
                {
                    CreateAndConnect();
                }
                catch (RobotHubException hubex)
                {
                    if (IsNeedUnbind(hubex.ErrorCode))
                    {
                        Unbind();
                        Log.Error(hubex, "startup connect failed and will disconnect");
                        throw new Exceptions.ConnectionInvalidException(hubex);
                    }
                    else
                    {
                        Log.Error(hubex, "startup connect failed");
                        BeginReconnect();
                    }
                }
                catch (Exception ex)
                {
                    // A NetworkErrorException is expected while offline and is not logged, but a
                    // retry is still scheduled.
                    if (!(ex is NetworkErrorException))
                    {
                        Log.Error(ex, "Console started exception");
                    }
                    BeginReconnect();
                }
            }
        }

        /// <summary>
        /// Keys are case-sensitive and not trimmed, so " ClientId" does not count. Extra keys are
        /// ignored. A duplicate key makes ToDictionary throw, and a pair without '=' makes kv[1]
        /// throw, and both are wrapped below.
        /// </summary>
        private static RobotClientOptions GetOptionsByConnectionString(string connectionString)
        {
            try
            {
                if (connectionString == null)
                {
                    throw new Exception("v4 connection string is empty");
                }
                // Expects semicolon-separated key=value pairs. At least four pairs are required,
                // and AuthenticationUrl, ClientId, ClientSecret and HubUrl must all be present.
                var array = connectionString.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                if (array.Length < 4)
                {
                    throw new Exception("v4 Connection string is invalid, less than 4 parts");
                }

                // 处理可能的值包含=号的情况 - key=value
                var dict = array.Select(p =>
                {
                    // Splits only at the first '=', so a value that contains '=' stays whole. For
                    // "ClientSecret=ab==" the key is "ClientSecret" and the value is "ab==".
                    var kv = p.Split(new[] { '=' }, 2);
                    return new {Key = kv[0], Value = kv[1]};
                }).ToDictionary(p => p.Key, p => p.Value);

                if (!dict.ContainsKey("AuthenticationUrl")
                    || !dict.ContainsKey("ClientId")
                    || !dict.ContainsKey("ClientSecret")
                    || !dict.ContainsKey("HubUrl"))
                {
                    throw new Exception("v4 Connection string is invalid, field missing");
                }

                return new RobotClientOptions()
                {
                    AuthenticationUrl = dict["AuthenticationUrl"],
                    ClientId = dict["ClientId"],
                    ClientSecret = dict["ClientSecret"],
                    RobotServerUrl = dict["HubUrl"]
                };

            }
            catch (Exception ex)
            {
                // Every parse failure, including a null string, is wrapped in this one exception
                // type.
                throw new Exceptions.InvalidConnectionString(ex);
            }
        }
        #endregion

        public override bool IsConnected()
        {
            // The connection is usable only if the client exists, the hub reports Connected, a
            // heartbeat has been received, and that heartbeat is recent.
            if (_client == null)
            {
                return false;
            }

            if (_client.State != HubConnectionState.Connected)
            {
                return false;
            }

            if (_consoleAdapter?.LastHeartbeatTime == null)
            {
                return false;
            }

            // Example: an interval of 30 marks the link stale after 300 s without a heartbeat, and
            // an interval of 5 after 50 s. The time is compared against local DateTime.Now.
            var last = _consoleAdapter.LastHeartbeatTime.Value;
            // A zero or negative interval from the console falls back to 30 seconds.
            var interval = _consoleAdapter.HeartbeatIntervalSeconds <= 0
                ? DefaultHeartbeatIntervalSeconds : _consoleAdapter.HeartbeatIntervalSeconds;
            // map v4 heartbeat interval to v2, the duration equals about 10 heartbeats.
            if (last < DateTime.Now.AddSeconds(-(interval * 10)))
            {
                Log.Warn($"client is still connected but the heatbeat has stopped, the connection state is {_client.State}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Codes in UnbindErrorCode unbind at once. Every other code is only logged.
        /// </summary>
        private Task ConsoleExceptionHandler(int errorCode, string message)
        {
            Log.Error($"Console exception-{errorCode}:{message}");
            if (IsNeedUnbind(errorCode))
            {
                Unbind();
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Lets CreateAndConnect continue with a null machine code when the base cannot produce
        /// one.
        /// </summary>
        private string TryGetMachineCode()
        {
            try
            {
                return base.MachineCode;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "[V4] get machine code error");
                return null;
            }
        }

        /// <summary>
        /// A disconnect carrying a fatal code unbinds the robot. Otherwise only the connection is
        /// stopped, and the heartbeat will reconnect later.
        /// </summary>
        private async Task DisconnectAsync(RobotDisconnectRequestDTO req, CancellationToken token)
        {
            // The client is kept after a plain stop, so the next heartbeat sees it disconnected
            // and reconnects.
            Log.Error("received disconnect request from console");
            if (req != null && req.ErrorCode != null)
            {
                if (IsNeedUnbind((int)req.ErrorCode))
                {
                    Unbind();
                    return;
                }
            }
            await _client.StopAsync();
        }

        // used by console
        private async Task RefreshData(NotifyRobotRefreshRequestDTO req, CancellationToken token)
        {
            // Only JobStatusChanged is forwarded. Other types are logged and dropped, and
            // exceptions from the handler are logged rather than returned to the hub.
            await Task.Yield();
            if (req == null)
            {
                return;
            }

            ConsoleRefreshDataType refreshType;
            if (req.Type == NotifyRobotRefreshDataType.JobStatusChanged)
            {
                refreshType = ConsoleRefreshDataType.JobStatusChanged;
            }
            else
            {
                Log.Warn("received a unmapped type:{0}", req.Type.ToString());
                return;
            }

            try
            {

                OnRefreshReceived?.Invoke(this, refreshType);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "refresh data failed");
            }
        }
        /// <summary>
        /// The file is opened with shared read and write, so a file still being written can be
        /// uploaded.
        /// </summary>
        private static System.IO.FileStream GetFileStream(string path)
        {
            // Opens for reading only. The caller owns the returned stream, and both callers
            // dispose it with using.
            return new System.IO.FileStream(path, System.IO.FileMode.Open,
              System.IO.FileAccess.Read, FileShare.ReadWrite);
        }

        #endregion

        /// <summary>
        /// Pairs a log entry with a completion source so that it can travel through the batching
        /// subject as one item.
        /// </summary>
        private class BatchLogItem
        {
            /// <summary>
            /// Carried with each entry through the subject alongside the log entry itself.
            /// </summary>
            public TaskCompletionSource<int> TaskCompletionSource { get; set; }

            public RunInstanceLogEntryV2 Item { get; set; }
        }
    }
}
