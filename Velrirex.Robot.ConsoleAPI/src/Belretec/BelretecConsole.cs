/*
 * Connects the robot service to a remote console through a BelretecRobot adapter built from a
 * semicolon-separated connection string. Bind or OnStartup parses that string, and
 * CreateAndConnect wires the adapter's execute, stop, error and licence-check events to handlers
 * in this class before connecting synchronously. Each incoming execute message is deduplicated by
 * run instance id, its upload path is remembered, and it becomes a RunConsoleJobRequest handed to
 * the RunJob delegate. Results, start notices, video ids and batched logs go back out through the
 * same adapter. The Heartbeat override, started by Bind through the base class, drives
 * reconnection, running-job tracking, the licensed flag, removal of the error-10000 handler and
 * aging of the dedup list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using Serilog;
using System.Threading.Tasks;
using SharedResources;
using Velrirex.Robot.Common;
using Velrirex.Robot.ConsoleAPI.Exceptions;
using Velrirex.Robot.ConsoleAPI.Belretec.DTO;
using Velrirex.Robot.Service.Abstractions.CommonDto;
using Velrirex.Robot.Service.Abstractions.ConsoleProxy;
using Velrirex.Robot.Service.Abstractions.ConsoleProxy.Dto;
using Velrirex.Robot.Service.Abstractions.Entity;
using Velrirex.Robot.Service.Abstractions.Model;
using Velrirex.Robot.Service.Abstractions.Service.Dto;
using Velrirex.Robot.Service.Abstractions.Worker;
using Velrirex.Robot.Service.Abstractions.Worker.Console.Dto;
using Velrirex.Robot.Service.Abstractions.Worker.Console.Model;
using Newtonsoft.Json;

namespace Velrirex.Robot.ConsoleAPI.Belretec
{
    /// <summary>
    /// Bridges the robot service to the Belretec console. Incoming jobs arrive through events on the
    /// BelretecRobot adapter, and results, logs and files go back out through the same adapter.
    /// Reconnection and licence state are driven from the Heartbeat override.
    /// </summary>
    public class BelretecConsole : ConsoleBase
    {
        private static readonly VelrirexLogger Log = VelrirexLogger.GetLogger<BelretecConsole>();

        /// <summary>
        /// Set by OnLicenseCheck and null whenever the licence could not be read; IsLicensed
        /// reports only whether it is set, and Heartbeat pushes a licensed flag to the adapter only
        /// while it is set.
        /// </summary>
        private BelretecLicense _license;
        /// <summary>
        /// Replaced on every CreateAndConnect and set to null by Unbind and Dispose; Heartbeat
        /// returns early while it is null.
        /// </summary>
        private BelretecRobot _consoleAdapter;
        /// <summary>
        /// Parsed connection settings; ApiUrl is the base that every relative upload, report and
        /// download URI is combined with. Unbind sets it to null.
        /// </summary>
        private BelretecRobotConfig _config;
        /// <summary>
        /// ReportJobLog pushes every log line here, and the pipeline that the constructor builds in
        /// InitBatchLogProvider groups them for BatchReport.
        /// </summary>
        private Subject<BatchLogItem> _subject = new Subject<BatchLogItem>();

        /// <summary>
        /// A new source is created on each CreateAndConnect, and only Dispose cancels it.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Set by BeginReconnect, or by CheckConnectionAndReconnect when the adapter reports itself
        /// disconnected; the next heartbeat tries Connect and clears the flag only if Connect
        /// succeeds.
        /// </summary>
        private bool _isNeedReconnect = false;

        #region idempotent

        private readonly object _jobListLock = new object();
        /// <summary>
        /// Maps a run instance id to the number of IdempotentClean passes it has survived. An id
        /// enters at 0, the next heartbeat raises it to 1, and the one after removes it, so a
        /// repeat of the same id is rejected until the second heartbeat after it first arrived.
        /// </summary>
        private readonly Dictionary<string, int> _idempotentJobList = new Dictionary<string, int>();

        #endregion


        /// <summary>
        /// Run instance id to the relative upload path from its execute message. UploadFile
        /// combines the path with ApiUrl, and ReportJobResult removes the entry, so later uploads
        /// for that job return null.
        /// </summary>
        private Dictionary<string, string> _jobUploadPath = new Dictionary<string, string>();


        /// <summary>
        /// One-shot pause before the next heartbeat. A failed licence check sets it to one minute,
        /// and so does error code 10002. Heartbeat awaits it once and then clears it.
        /// </summary>
        private TimeSpan? heartbeatDelay = null;

        /// <summary>
        /// Together with isChangeIdRemoved this counts heartbeats since the last CreateAndConnect.
        /// The first heartbeat sets this flag, and the second unsubscribes OnDuplicateClient, so
        /// error 10000 is handled only shortly after a connect.
        /// </summary>
        private bool nextRemoveChangeId = false;
        private bool isChangeIdRemoved = false;

        /// <summary>
        /// Id last reported to the adapter as CurrentRunInstanceId, or null when no job is being
        /// reported.
        /// </summary>
        private string lastJobId;
        /// <summary>
        /// Set when no running job matches; the following heartbeat clears lastJobId and the
        /// adapter's current id, then sends a heartbeat.
        /// </summary>
        private bool _isNeedCleanRunningJob;


        /// <summary>
        /// The batch log pipeline is built before any connection exists, so logs pushed early are
        /// buffered rather than lost to a missing subscriber.
        /// </summary>
        public BelretecConsole(UserContext context, ISystemInfoProvider systemInfoProvider) : base(context,
            systemInfoProvider)
        {
            InitBatchLogProvider();
        }

        public override ConsoleVersion Version => ConsoleVersion.Belretec;

        public override string ApiBaseUrl => _config?.ApiUrl;
        public override string SSOUrl => _config?.ApiUrl;
        public override string RobotName => null;
        public override bool SupportLogFileUpload => false;
        public override bool SupportUploadVideoAsync => true;

        public override Task<string> GetToken()
        {
            return Task.FromResult(string.Empty);
        }


        /// <summary>
        /// With no options given, the settings are parsed from the ConnectionString property. Each
        /// call builds a fresh adapter, subscribes all handlers, resets the heartbeat counter for
        /// OnDuplicateClient and blocks until Connect finishes. Connect exceptions reach the
        /// caller: Bind wraps them, and OnStartup falls back to BeginReconnect.
        /// </summary>
        private void CreateAndConnect(BelretecRobotConfig opts = null)
        {
            var config = opts ?? GetOptionsByConnectionString(ConnectionString);

            _cancellationTokenSource = new CancellationTokenSource();
            //generate client
            _consoleAdapter = new BelretecRobot(config.ApiUrl, config.RobotId, config.SupplierCode, config.SupplierKey);

            _consoleAdapter.OnExecute += RunConsoleJob;
            _consoleAdapter.OnStop += ConsoleStopJob;
            _consoleAdapter.OnError += OnError;
            // Both handlers receive every error event, so error code 10002 and error code 10000
            // are handled independently.
            _consoleAdapter.OnError += OnDuplicateClient;
            _consoleAdapter.OnCheckLicense += OnLicenseCheck;
            nextRemoveChangeId = false;
            isChangeIdRemoved = false;
            Connect();
        }

        /// <summary>
        /// Turns the licence string into _license. A null result from the helper is treated like a
        /// parse failure. On failure the adapter is stopped with a reason, the next heartbeat is
        /// delayed one minute, and false is returned to the adapter.
        /// </summary>
        private Task<bool> OnLicenseCheck(string license, CancellationToken token)
        {
            try
            {
                // An empty licence gives no licence info; it is no licence.
                _license = BelretecLicenseHelper.GetLicenseInfo(license) ?? throw new ArgumentException("invalid license");
                Log.Info("[gw]the license is valid");
                return Task.FromResult(true);
            }
            catch (Exception e)
            {
                _license = null;
                Log.Error(e, "[gw]verify license failed");

                _consoleAdapter.Stop("invalid license");
                heartbeatDelay = TimeSpan.FromMinutes(1);
                return Task.FromResult(false);
            }
        }

        private void OnError(object sender, ErrorEventArg arg)
        {
            // The only reaction to this code is a 60-second pause at the start of the next
            // heartbeat.
            if (arg.ErrorCode == 10002)
            {
                heartbeatDelay = TimeSpan.FromSeconds(60);
            }
        }

        /// <summary>
        /// For error code 10000, generates a new GUID robot id, reconnects with it and stores the
        /// rebuilt connection string through GetConfig and UpdateConfig. connectOption is the same
        /// object as _config, so the id change is made in place. Failures are only logged.
        /// Heartbeat unsubscribes this handler on its second run after a connect.
        /// </summary>
        private void OnDuplicateClient(object sender, ErrorEventArg arg)
        {
            var errorCode = arg.ErrorCode;
            var errorMessage = arg.Message;
            if (errorCode == 10000)
            {
                try
                {
                    var connectOption = _config;
                    connectOption.RobotId = Guid.NewGuid().ToString();
                    _config = connectOption;
                    CreateAndConnect(connectOption);
                    var config = GetConfig();
                    config.ConnectionString = connectOption.ToString();
                    UpdateConfig(config);
                }
                catch (Exception e)
                {
                    Log.Error(e, "[gw]On duplicateClient error");
                }
            }
        }

        /// <summary>
        /// Only records the intent, and only while bound; the actual Connect call happens in a
        /// later heartbeat through CheckConnectionAndReconnect.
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
        /// The adapter's execute callback. It ignores null messages, and it drops the message if
        /// RunJob is unbound or the id has already been seen. Otherwise it records the upload path
        /// and turns the message into a job request for RunJob.
        /// </summary>
        private async Task RunConsoleJob(ExecuteMessage message, CancellationToken token)
        {
            if (message == null)
            {
                return;
            }

            if (RunJob == null)
            {
                Log.Fatal("RunJob event is not bound");
                return;
            }

            var runInstanceId = message.RunInstanceId.ToString();

            //幂等校验
            if (!IdempotentCheck(runInstanceId))
            {
                Log.Info("[gw]console send a duplicated job:{0}", runInstanceId);
                return;
            }

            // Stored before the request is built so that video and screenshot uploads for this job
            // can resolve their target path.
            _jobUploadPath[message.RunInstanceId] = message.FileUploadUri;
            Log.Debug("[gw]job received:{0}", JsonConvert.SerializeObject(message));

            try
            {
                // The run instance id fills every id, name and version field, and PackageId
                // carries the package download URI. Arguments whose Value is null are left out.
                var request = new RunConsoleJobRequest()
                {
                    ConsoleJobId = runInstanceId,
                    ConsoleRunInstanceId = runInstanceId,
                    PackageVersionId = runInstanceId,
                    PackageId = message.PackageDownloadUri,
                    WorkflowName = runInstanceId,
                    PackageVersion = runInstanceId,
                    Arguments = message.Arguments?.Where(p => p.Value != null).Select(p => new Argument()
                    {
                        Type = p.Type,
                        Name = p.Name,
                        Value = p.Value
                    }),
                    EnableRecordVideo = message.VideoRecordRequired,
                    VideoRecordType = GetVideoRecordType(message.VideoRecordMode),
                    ReportMode = GetReportMode(message.VideoRecordMode),
                };

                // Only console-triggered runs with a user get this property. The same JSON upload
                // description goes into UserEmail and under the UploadInfo key. Combining with
                // ApiUrl follows Uri rules: a FileUploadUri starting with '/' keeps only the
                // scheme and host of ApiUrl, while one without a leading slash replaces only the
                // segment after ApiUrl's last '/'.
                if (message.UserId != null)
                {
                    request.CustomProperties.Add("ConsoleTriggeredInfo", new ConsoleExecutionInfo()
                    {
                        UserEmail = JsonConvert.SerializeObject(new
                        {
                            logPath = new Uri(new Uri(_config.ApiUrl), message.FileUploadUri).ToString(),
                            reportPath = new Uri(new Uri(_config.ApiUrl), "/design/personalfile").ToString(),
                            headers = new Dictionary<string, string>()
                            {
                                {"robotId", RobotId}
                            },
                            props = new
                            {
                                taskNumber = "-",
                                taskName = "-",
                                jobId = runInstanceId,
                                userId = message.UserId,
                                userName = message.UserName
                            }
                        }),
                        UserName = message.UserName,
                        Properties = new Dictionary<string, string>()
                        {
                            {
                                "UploadInfo", JsonConvert.SerializeObject(new
                                {
                                    logPath = new Uri(new Uri(_config.ApiUrl), message.FileUploadUri).ToString(),
                                    reportPath = new Uri(new Uri(_config.ApiUrl), "/design/personalfile").ToString(),
                                    headers = new Dictionary<string, string>()
                                    {
                                        {"robotId", RobotId}
                                    },
                                    props = new
                                    {
                                        taskNumber = "-",
                                        taskName = "-",
                                        jobId = runInstanceId,
                                        userId = message.UserId,
                                        userName = message.UserName
                                    }
                                })
                            }
                        }
                    }.ToString());
                }

                // Exceptions from building the request, including an unknown video mode, and from
                // RunJob itself are logged and not rethrown. The dedup entry and the upload path
                // stay in place.
                await RunJob(request);
            }
            catch (Exception e)
            {
                Log.Error(e, "[gw]execute failed");
            }
        }


        /// <summary>
        /// Maps the console's record mode to the report mode. NeverRecord and AlwaysRecord both
        /// give Never. An unlisted value throws, which RunConsoleJob catches and logs, so that job
        /// never starts.
        /// </summary>
        private VideoReportMode GetReportMode(VideoRecordMode videoRecordMode)
        {
            switch (videoRecordMode)
            {
                case VideoRecordMode.ReportOnlyWhenSucceeded:
                    return VideoReportMode.ReportOnlySucceeded;
                case VideoRecordMode.ReportOnlyWhenFailed:
                    return VideoReportMode.ReportOnlyFailed;
                case VideoRecordMode.NeverRecord:
                case VideoRecordMode.AlwaysRecord:
                    return VideoReportMode.Never;
                case VideoRecordMode.AlwaysReport:
                    return VideoReportMode.Always;
                default:
                    throw new ArgumentOutOfRangeException(nameof(videoRecordMode), videoRecordMode, null);
            }
        }

        /// <summary>
        /// Only the two ReportOnlyWhen modes are distinguished; every other mode, NeverRecord
        /// included, maps to AlwaysRecord. Whether video is enabled at all is set separately from
        /// VideoRecordRequired.
        /// </summary>
        private Velrirex.Robot.Common.Enums.JobVideoRecordType GetVideoRecordType(VideoRecordMode videoRecordMode)
        {
            if (videoRecordMode == VideoRecordMode.ReportOnlyWhenSucceeded)
            {
                return Velrirex.Robot.Common.Enums.JobVideoRecordType.Success;
            }

            if (videoRecordMode == VideoRecordMode.ReportOnlyWhenFailed)
            {
                return Velrirex.Robot.Common.Enums.JobVideoRecordType.Failure;
            }

            return Velrirex.Robot.Common.Enums.JobVideoRecordType.AlwaysRecord;
        }

        /// <summary>
        /// Sends an AbortJobRequest with no fields set, so no particular job is named to StopJob.
        /// </summary>
        private async Task ConsoleStopJob(CancellationToken token)
        {
            if (StopJob == null)
            {
                Log.Error("StopJob event is not bound");
                return;
            }

            await StopJob(new AbortJobRequest());
        }

        /// <summary>
        /// Blocks the calling thread on the adapter's async Connect; exceptions propagate to the
        /// caller.
        /// </summary>
        private void Connect()
        {
            _consoleAdapter.Connect().GetAwaiter().GetResult();
            Log.Debug("Connect success");
        }


        /// <summary>
        /// A null config is ignored. Parse errors escape as InvalidConnectionString because parsing
        /// is outside the try. A connect failure while bound only schedules a reconnect, and if the
        /// adapter was created before the failure, a later heartbeat retries Connect on it.
        /// </summary>
        protected override void OnStartup(ConsoleProxyStartupConfig conf)
        {
            if (conf == null)
            {
                return;
            }

            _config = GetOptionsByConnectionString(conf.ConnectionString);
            Log.Debug("[gw]connection api:{0}", _config.ApiUrl);
            RobotId = _config.RobotId;

            if (IsBound)
            {
                try
                {
                    CreateAndConnect(_config);
                }
                catch (Exception e)
                {
                    Log.Error(e, "[gw]connect error");
                    BeginReconnect();
                }
            }
        }


        /// <summary>
        /// Expects segments Api, Id, SupplierCode and SupplierKey. Keys are case-sensitive and
        /// extra keys are ignored. A null string, a missing key, a segment without '=' (kv[1] is
        /// out of range) or a repeated key (ToDictionary throws) all surface as
        /// InvalidConnectionString.
        /// </summary>
        private static BelretecRobotConfig GetOptionsByConnectionString(string connectionString)
        {
            try
            {
                if (connectionString == null)
                {
                    throw new Exception("[GW]connection string is empty");
                }

                // RemoveEmptyEntries lets a trailing or doubled ';' pass without producing an
                // empty segment.
                var fields = connectionString.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(p =>
                {
                    var kv = p.Split(new[] { '=' }, 2);
                    // Only the first '=' of a segment separates key and value. For "a=b=c" the
                    // value is "b=c".
                    return new { Key = kv[0], Value = kv[1] };
                }).ToDictionary(p => p.Key, p => p.Value);
                if (!fields.ContainsKey("Api") || !fields.ContainsKey("Id") || !fields.ContainsKey("SupplierCode") ||
                    !fields.ContainsKey("SupplierKey"))
                {
                    throw new Exception("[GW]Connection string is invalid, field missing");
                }

                return new BelretecRobotConfig()
                {
                    ApiUrl = fields["Api"],
                    RobotId = fields["Id"],
                    SupplierCode = fields["SupplierCode"],
                    SupplierKey = fields["SupplierKey"],
                };
            }
            catch (Exception e)
            {
                throw new InvalidConnectionString(e);
            }
        }


        public override bool IsConnected()
        {
            return _consoleAdapter?.IsConnected ?? false;
        }

        /// <summary>
        /// Deletes the local video only when the upload returned a non-blank file id. Any failure
        /// gives null.
        /// </summary>
        public override async Task<string> UploadVideoFile(UploadFileModel req)
        {
            try
            {
                var result = await UploadFile(req.FileFullName, req.JobId);
                if (!string.IsNullOrWhiteSpace(result))
                {
                    DeleteUploadVideoFile(req.FileFullName, req.JobId);
                }

                return result;
            }
            catch (Exception e)
            {
                Log.Error(e, "UploadVideo:" + req.FileFullName + " failed");
                return null;
            }
        }

        /// <summary>
        /// A blank video id means there is nothing to report, so the adapter is not called.
        /// </summary>
        public override async Task UpdateJobVideoResultAsync(string jobId, string videoId)
        {
            if (!string.IsNullOrWhiteSpace(videoId))
            {
                await _consoleAdapter.ReportVideo(jobId, videoId);
            }
        }

        private void DeleteUploadVideoFile(string videoPath, string jobId)
        {
            try
            {
                if (File.Exists(videoPath))
                {
                    File.Delete(videoPath);
                    Log.Debug("job [" + jobId + "] DeleteUploadVideoFile:" + videoPath + " succeed");
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "job [" + jobId + "] DeleteUploadVideoFile:" + videoPath + " failed");
            }
        }

        public override string GetNewVersionDownloadUrl()
        {
            return null;
        }

        /// <summary>
        /// Returns null when the job has no recorded upload path, for example after ReportJobResult
        /// removed it. Errors are logged and also give null.
        /// </summary>
        private async Task<string> UploadFile(string filePath, string runInstanceId)
        {
            try
            {
                if (_jobUploadPath == null || !_jobUploadPath.ContainsKey(runInstanceId))
                {
                    return null;
                }

                var serviceUri = new Uri(new Uri(_config.ApiUrl), _jobUploadPath[runInstanceId]);
                var fileName = Path.GetFileName(filePath);
                return await UploadFileStream(filePath, serviceUri);
            }
            catch (Exception e)
            {
                Log.Error(e, "UploadFile error");
                return null;
            }
        }

        private async Task<string> UploadFileStream(string path, Uri uri)
        {
            // FileShare.None keeps any other process from opening the file during the upload, and
            // an upload fails if the file is already open elsewhere.
            using var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None);
            using var fileContent = new StreamContent(fs, (int)fs.Length);

            using var content = new MultipartFormDataContent();
            // The multipart field is named "file", and the full local path is sent as its file
            // name.
            content.Add(fileContent, "file", path);
            // A new client is made per upload with a ten-minute timeout. Disabling Expect:
            // 100-continue sends the body without waiting for the server's interim reply.
            using var client = new HttpClient();
            client.Timeout = TimeSpan.FromMinutes(10);
            client.DefaultRequestHeaders.ExpectContinue = false;
            var response = new HttpResponseMessage(HttpStatusCode.BadRequest);
            response = await client.PostAsync(uri, content);

            // A non-success status throws here, and UploadFile catches it. A success status with
            // successful=false yields null, and so does one with no resultValue.
            response.EnsureSuccessStatusCode();
            var responseObj = JsonConvert.DeserializeObject<UploadResponse>(await response.Content.ReadAsStringAsync());
            if (responseObj.successful)
            {
                return responseObj.resultValue?.fileId;
            }

            return null;
        }

        /// <summary>
        /// An aborted result maps to Cancel, even if IsSuccess is also set. A heartbeat follows the
        /// finish report. ConsoleExceptionBase is rethrown to the caller, and other errors are only
        /// logged. The upload path is dropped in every case.
        /// </summary>
        public override async Task ReportJobResult(JobResult result, bool isRetry,
            CancellationToken token = new CancellationToken())
        {
            try
            {
                var status = result.IsAborted
                    ? RunInstanceResultStatus.Cancel
                    : (result.IsSuccess ? RunInstanceResultStatus.Success : RunInstanceResultStatus.Fail);
                await _consoleAdapter.ReportFinish(result.JobId, status, result.ExitCode);
                await _consoleAdapter.Heartbeat();
            }
            catch (ConsoleExceptionBase)
            {
                throw;
            }
            catch (Exception e)
            {
                Log.Error(e, "job result report failed");
            }
            finally
            {
                if (_jobUploadPath != null && _jobUploadPath.ContainsKey(result.JobId))
                {
                    _jobUploadPath.Remove(result.JobId);
                }
            }
        }

        /// <summary>
        /// Same error policy as ReportJobResult: console exceptions propagate, and everything else
        /// is logged.
        /// </summary>
        public override async Task ReportJobStart(ReportJobStartDto dto, CancellationToken token = new CancellationToken())
        {
            try
            {
                await _consoleAdapter.ReportStart(dto);
            }
            catch (ConsoleExceptionBase)
            {
                throw;
            }
            catch (Exception e)
            {
                Log.Error(e, "job start report failed");
            }
        }


        /// <summary>
        /// Fire-and-forget: the work runs on the thread pool and the caller returns at once. A log
        /// is dropped unless both its JobId and RobotId parse as GUIDs. A screenshot is uploaded
        /// first, and the returned file id, not a URL, goes into Screenshot before the item is
        /// queued on the subject.
        /// </summary>
        public override void ReportJobLog(ReportJobLogToConsoleRequest req)
        {
            Task.Run(async () =>
            {
                try
                {
                    var log = req?.JobLog;
                    if (log != null)
                    {
                        if (string.IsNullOrWhiteSpace(log.JobId))
                        {
                            Log.Error("ReportJobLog jobId is empty");
                            return;
                        }

                        if (!Guid.TryParse(log.JobId, out var jobId))
                        {
                            Log.Error("ReportJobLog invalid jobId:{0}", log.JobId);
                            return;
                        }

                        if (!Guid.TryParse(RobotId, out var robotId))
                        {
                            Log.Error("ReportJobLog invalid robotId:{0}", RobotId);
                            return;
                        }

                        try
                        {
                            string screenshotUrl = null;
                            if (!string.IsNullOrWhiteSpace(log.ScreenshotPath))
                            {
                                screenshotUrl = await UploadFile(log.ScreenshotPath, log.JobId);
                            }

                            var logModel = new LogModel()
                            {
                                RunInstanceId = log.JobId,
                                LogAt = log.Timestamp,

                                Content = log.Content,
                                LogLevel = (DTO.LogLevel)log.Level,
                                Screenshot = screenshotUrl
                            };

                            var tcs = new TaskCompletionSource<int>();
                            _subject.OnNext(new BatchLogItem()
                            {
                                Item = logModel,
                                TaskCompletionSource = tcs
                            });
                        }
                        catch (OperationCanceledException e)
                        {
                            Log.Error(e, "report job log time-out, log:{0}", log.Content);
                        }
                        catch (Exception e)
                        {
                            Log.Error(e, "report job log error:{0}", e.Message);
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Info(e, e.Message);
                }
            });
        }

        /// <summary>
        /// Runs four stages in order: the optional one-shot delay, reconnection and running-job
        /// tracking, the licensed flag, and dedup aging. The first try block and the licence try
        /// block each catch their own errors, so IdempotentClean runs even when an earlier stage
        /// fails.
        /// </summary>
        protected override async Task Heartbeat()
        {
            if (_consoleAdapter == null)
            {
                return;
            }

            if (heartbeatDelay != null)
            {
                await Task.Delay(heartbeatDelay.Value);
                heartbeatDelay = null;
            }

            try
            {
                await CheckConnectionAndReconnect();
                // Running-job tracking across heartbeats. With no lastJobId, the first
                // started-but-unfinished job becomes current and is sent in a heartbeat. If none
                // exists, or the tracked id later disappears from GetRunningJob, the clean flag is
                // set, and the next heartbeat clears the id and sends a heartbeat.
                if (_isNeedCleanRunningJob)
                {
                    lastJobId = null;
                    _isNeedCleanRunningJob = false;
                    _consoleAdapter.CurrentRunInstanceId = null;
                    _consoleAdapter.Heartbeat().GetAwaiter().GetResult();
                }
                else
                {
                    // An unbound GetRunningJob gives null here, which leads to the clean path.
                    var runningJob = GetRunningJob?.Invoke();
                    if (lastJobId == null)
                    {
                        var currentJob = runningJob?.FirstOrDefault(p =>
                            JobConsts.StartedButNotFinishedStatuses.Contains(p.Status));
                        if (currentJob != null)
                        {
                            lastJobId = currentJob.Id;
                            _consoleAdapter.CurrentRunInstanceId = currentJob.Id;
                            _consoleAdapter.Heartbeat().GetAwaiter().GetResult();
                        }
                        else
                        {
                            _isNeedCleanRunningJob = true;
                        }
                    }
                    else
                    {
                        var currentJob = runningJob?.FirstOrDefault(p => p.Id == lastJobId);
                        if (currentJob == null)
                        {
                            _isNeedCleanRunningJob = true;
                        }
                    }
                }

                // Not reached when an earlier step in this try throws, so a failure delays the
                // unsubscribe of OnDuplicateClient.
                if (!isChangeIdRemoved)
                {
                    if (nextRemoveChangeId == false)
                    {
                        nextRemoveChangeId = true;
                    }
                    else
                    {
                        _consoleAdapter.OnError -= OnDuplicateClient;
                        isChangeIdRemoved = true;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Set runinstanceId error");
            }

            try
            {
                // Checked against local time on each heartbeat. A licence without ExpiredTime
                // counts as never expiring and is reported as licensed.
                if (_consoleAdapter != null && _consoleAdapter.IsConnected && _license != null)
                {
                    if (_license.ExpiredTime != null && _license.ExpiredTime.Value < DateTime.Now)
                    {
                        Log.Warn("detect license expired");
                        _consoleAdapter.SetLicensed(false);
                    }
                    else
                    {
                        _consoleAdapter.SetLicensed(true);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "heartbeat check license error");
            }

            IdempotentClean();
        }

        /// <summary>
        /// Detection and repair happen on separate heartbeats: a disconnected adapter only sets the
        /// flag, and the next call tries Connect. A failed Connect leaves the flag set, so it is
        /// tried again on every heartbeat.
        /// </summary>
        private async Task CheckConnectionAndReconnect()
        {
            if (_isNeedReconnect)
            {
                try
                {
                    await _consoleAdapter.Connect();
                    _isNeedReconnect = false;
                }
                catch (Exception e)
                {
                    Log.Error(e, "[gw]reconnect error");
                }
            }
            else
            {
                if (!_consoleAdapter.IsConnected)
                {
                    Log.Info("[gw]detect disconnected, will reconnect");
                    _isNeedReconnect = true;
                }
            }
        }

        /// <summary>
        /// Atomically records the id and reports whether it was new, so two concurrent deliveries
        /// of one id cannot both pass.
        /// </summary>
        private bool IdempotentCheck(string runInstanceId)
        {
            lock (_jobListLock)
            {
                if (_idempotentJobList.ContainsKey(runInstanceId))
                {
                    return false;
                }

                _idempotentJobList.Add(runInstanceId, 0);
                return true;
            }
        }

        /// <summary>
        /// ToList copies the keys first because the loop removes and updates entries of the
        /// dictionary it iterates.
        /// </summary>
        private void IdempotentClean()
        {
            try
            {
                lock (_jobListLock)
                {
                    foreach (var key in _idempotentJobList.Keys.ToList())
                    {
                        if (_idempotentJobList[key] >= 1)
                        {
                            _idempotentJobList.Remove(key);
                        }
                        else
                        {
                            _idempotentJobList[key]++;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "idempotent remove error");
            }
        }

        public override bool IsLicensed()
        {
            return _license != null;
        }

        /// <summary>
        /// Cancels the token source if it is not cancelled yet and stops the adapter. Stop errors,
        /// including a null adapter after Unbind, are logged before base.Dispose runs.
        /// </summary>
        public override void Dispose()
        {
            try
            {
                if (_cancellationTokenSource != null && !_cancellationTokenSource.IsCancellationRequested)
                {
                    _cancellationTokenSource.Cancel();
                }

                _consoleAdapter.Stop();
            }
            catch (Exception e)
            {
                Log.Error(e, "client stop failed");
            }

            try
            {
                _consoleAdapter = null;
            }
            catch (Exception e)
            {
                Log.Error(e, "client dispose failed");
            }

            base.Dispose();
        }

        /// <summary>
        /// Parse errors escape before the try as InvalidConnectionString, and connect errors become
        /// ConnectionInvalidException. IsBound, RobotId and the heartbeat are set only after a
        /// successful connect.
        /// </summary>
        public override void Bind(ConsoleConnectDto bindRequest)
        {
            ConsoleSku = bindRequest.Sku;
            ConnectionString = bindRequest.BindKey;
            var config = _config = GetOptionsByConnectionString(ConnectionString);
            try
            {
                CreateAndConnect(config);
            }
            catch (Exception e)
            {
                throw new ConnectionInvalidException(e);
            }

            IsBound = true;
            RobotId = _config.RobotId;
            base.StartHeartbeat();
        }

        /// <summary>
        /// The field is cleared before Stop is called, so a heartbeat running concurrently returns
        /// early instead of using a stopping adapter.
        /// </summary>
        public override void Unbind()
        {
            _config = null;
            if (_consoleAdapter != null)
            {
                var adapter = _consoleAdapter;
                _consoleAdapter = null;
                adapter?.Stop();
            }

            base.Unbind();
        }

        #region BatchUploadLog

        /// <summary>
        /// A buffer is emitted every 1.5 seconds or at 99 items, whichever comes first, and empty
        /// buffers are discarded. Concat runs BatchReport for one batch at a time, in order, so
        /// batches never overlap.
        /// </summary>
        public void InitBatchLogProvider()
        {
            _subject.Buffer(TimeSpan.FromSeconds(1.5), 99)
                .Where(x => x.Count > 0)
                .Select(list => Observable.FromAsync(() => BatchReport(list)))
                .Concat()
                .Subscribe();
        }

        /// <summary>
        /// The whole batch is sent under the RunInstanceId of its first item. If the adapter is
        /// null, awaiting the null task throws, the catch logs it, and that batch is dropped.
        /// </summary>
        private async Task BatchReport(IList<BatchLogItem> logs)
        {
            if (logs == null || logs.Any() == false)
            {
                return;
            }

            try
            {
                var jobId = logs.FirstOrDefault()?.Item?.RunInstanceId;

                await _consoleAdapter?.ReportLogs(jobId, logs.Select(p => p.Item).ToList());
            }
            catch (Exception e)
            {
                Log.Error("batch report job log error:{0}", e.Message);
            }
        }


        private class BatchLogItem
        {
            public TaskCompletionSource<int> TaskCompletionSource { get; set; }
            public LogModel Item { get; set; }
        }

        #endregion

        #region unused methods

        /// <summary>
        /// The members below satisfy the base contract with fixed results and do not contact the
        /// console, except DownloadDgs.
        /// </summary>
        public override Task<ImpersonationTokenModel> AcquireImpersonationToken(AcquireImpersonationTokenRequest req,
            CancellationToken token)
        {
            return Task.FromResult((ImpersonationTokenModel)null);
        }

        public override Task ReportJobPausedAsync(JobPausedRequest req)
        {
            return Task.CompletedTask;
        }

        public override Task ReportJobResumedAsync(JobResumedRequest req)
        {
            return Task.CompletedTask;
        }

        public override Task SyncConfig(SyncConfigRequest model, CancellationToken token)
        {
            return Task.CompletedTask;
        }

        public override Task SyncTaskScheduler(List<Service.Abstractions.Entity.TaskScheduler> tasks,
            CancellationToken token)
        {
            return Task.CompletedTask;
        }

        public override Task<List<GlobalTaskSchedulerModel>> QueryConsoleTaskScheduler(
            QueryConsoleTaskSchedulerRequest req, CancellationToken token)
        {
            return Task.FromResult(new List<GlobalTaskSchedulerModel>());
        }

        public override Task ReportJobLogsQueryResult(Guid requestId, JobLogQueryResultDto queryResult)
        {
            return Task.CompletedTask;
        }

        #region BelretecConsoleOperations

        public override List<ConsolePackage> GetPackages(GetConsolePackagesRequest req)
        {
            return Enumerable.Empty<ConsolePackage>().ToList();
        }

        public override List<ConsolePackageVersion> GetPackageVersions(string packageId)
        {
            return Enumerable.Empty<ConsolePackageVersion>().ToList();
        }

        public override bool CheckVersion()
        {
            return false;
        }

        public override void ReportJobStepResult(JobStepResultDto req)
        {
        }

        /// <summary>
        /// Runs synchronously despite returning Task. PackageId is resolved relative to ApiUrl, and
        /// the response body is copied in 1 KB chunks to SaveTo, overwriting any existing file.
        /// Errors propagate to the caller.
        /// </summary>
        public override Task DownloadDgs(DownloadDgsRequest req)
        {
            var request = (HttpWebRequest)WebRequest.Create(new Uri(new Uri(_config.ApiUrl), req.PackageId));
            request.Method = "GET";
            using (var response = (HttpWebResponse)request.GetResponse())
            {
                using (var reader = response.GetResponseStream())
                {
                    using (Stream destination = new FileStream(req.SaveTo, FileMode.Create))
                    {
                        byte[] buffer = new byte[1024];
                        int bytesRead = reader.Read(buffer, 0, buffer.Length);
                        while (bytesRead > 0)
                        {
                            destination.Write(buffer, 0, bytesRead);
                            bytesRead = reader.Read(buffer, 0, buffer.Length);
                        }
                    }
                }
            }

            return Task.CompletedTask;
        }

        public override void UpdateWindowsUser()
        {
        }

        public override Task<bool> AcquireQuota(CancellationToken token)
        {
            return Task.FromResult(true);
        }

        public override Task ReleaseQuota(CancellationToken token)
        {
            return Task.CompletedTask;
        }

        public override Task<bool> TestRunInstanceExistAsync(Guid runInstanceId)
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// Returns a fixed string without uploading anything.
        /// </summary>
        public override Task<string> UploadSnapshot(Guid runInstanceId, string screenShotPath)
        {
            return Task.FromResult("fakeUrl");
        }

        public override Task<bool> UploadLogFile(Guid runInstanceId, string logFile, Stream stream)
        {
            return Task.FromResult(true);
        }

        public override Task<bool> ReportLogUploaded(Guid runInstanceId, IList<string> logCategories)
        {
            return Task.FromResult(true);
        }

        public override Task CloseRealtimeLogUploading()
        {
            return Task.CompletedTask;
        }

        #endregion

        #endregion

        /// <summary>
        /// Shape of the upload reply: a successful flag and a resultValue holding fileId.
        /// Newtonsoft matches these lowercase names to JSON properties without regard to case.
        /// </summary>
        private class UploadResponse
        {
            public class UploadResultResponse
            {
                public string fileId;
            }

            public bool successful { get; set; }
            public UploadResultResponse resultValue { get; set; }
        }
    }
}
