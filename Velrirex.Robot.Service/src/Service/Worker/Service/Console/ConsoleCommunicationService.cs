/*
 * Connects one user's robot to a management console and keeps what that link needs on disk. The
 * constructor fixes the database path and the default resolvers. Init must run before Start,
 * because it migrates the database, loads the stored console user and reads the saved binding that
 * Start uses to rebuild the proxy. Nearly every console call goes through the _proxy field, which
 * Bind, Start and DisposeProxy replace; most members skip the call or return an empty or default
 * result when it is null. Reports that throw are stored as JSON in the retry queue and replayed by
 * RetryRequests each time the proxy raises OnConnected, while signing in is separate from binding
 * and keeps its own user rows and cached API object.
 */
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using SharedResources;
using Velrirex.Robot.Common;
using Velrirex.Robot.ConsoleAPI;
using Velrirex.Robot.ConsoleAPI.Exceptions;
using Velrirex.Robot.Service.Abstractions.CommonDto;
using Velrirex.Robot.Service.Abstractions.ConsoleProxy;
using Velrirex.Robot.Service.Abstractions.ConsoleProxy.Dto;
using Velrirex.Robot.Service.Abstractions.Entity;
using Velrirex.Robot.Service.Abstractions.Model;
using Velrirex.Robot.Service.Abstractions.Service.ConsoleCommunication.Dto;
using Velrirex.Robot.Service.Abstractions.Service.Dto;
using Velrirex.Robot.Service.Abstractions.Worker;
using Velrirex.Robot.Service.Abstractions.Worker.Console.Dto;
using Velrirex.Robot.Service.Abstractions.Worker.Console.Model;
using Velrirex.Robot.Service.Base;
using Velrirex.Robot.Service.Manager;

namespace Velrirex.Robot.Service.Worker.Service.Console
{
    /// <summary>
    /// The link to the management console for one user: the console proxy of Velrirex.Robot.ConsoleAPI for the configured
    /// console version, whose delegates are filled from the worker's services. The binding is kept in
    /// the user's common config file Consts.ConsoleSettingFileName while the robot is bound, and the
    /// robot binds again from it at start. The console users and the reports waiting to be sent
    /// again are kept in the database "crr".
    /// </summary>
    public class ConsoleCommunicationService : ServiceBase, IConsoleCommunicationService
    {
        /// <summary>
        /// Static, so every instance of the service writes failed sends to the same logger.
        /// </summary>
        private static readonly VelrirexLogger _logger = VelrirexLogger.GetLogger<ConsoleCommunicationService>();
        /// <summary>
        /// Fixed once in the constructor; each CreateContext call opens a new context on this same
        /// connection string.
        /// </summary>
        private readonly string _connectionString;
        /// <summary>
        /// Null until Start or Bind creates a proxy, and null again after DisposeProxy; background
        /// work copies it to a local first, so a later swap does not change the proxy halfway
        /// through a loop.
        /// </summary>
        private ConsoleBase _proxy;
        /// <summary>
        /// API of the signed-in user: set by SaveUser, created lazily by GetApi, and cleared by
        /// Logout.
        /// </summary>
        private ConsoleApiBase _api;
        /// <summary>
        /// The saved binding, or null when there is none; Init and SaveConsoleInfo set it and
        /// CleanConfig clears it.
        /// </summary>
        private ConsoleConfigModel _config;
        /// <summary>
        /// The signed-in user, or null; Init loads it, SaveUser replaces it, Logout clears it.
        /// </summary>
        private ConsoleUser _consoleUser;
        /// <summary>
        /// Cached console schedulers; null means not loaded yet or loaded while disconnected, and
        /// either case makes QueryConsoleTaskScheduler load again.
        /// </summary>
        private List<GlobalTaskSchedulerModel> _consoleTaskSchedulers;

        public ConsoleCommunicationService(IServiceCenter center, string sid, UserContext userContext, Autofac.IContainer container, ServiceConfig config) : base(center, sid, userContext, config)
        {
            // A singleton service keeps one database under the global path for every user;
            // otherwise each sid gets its own file.
            var dbPath = Config.IsSingleton
                ? center.ConfigService.GetGlobalDbPath(Consts.Database.ConsoleInfoDbFileName)
                : center.ConfigService.GetUserDbPath(sid, Consts.Database.ConsoleInfoDbFileName);
            // Creates the folder before the first context opens the file; nothing happens if the
            // folder already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(dbPath));
            _connectionString = $"Data Source={dbPath}";
            // These defaults read the other services at call time, so a service set up later is
            // still seen; callers may replace any of them.
            GetMachineCode = () => ServiceCenter.LicenseService.MachineCode;
            GetLocalLicense = () => ServiceCenter.LicenseService.Info;
            // With no activate service the comparison is false, and with no job service
            // GetRunningJob gives null rather than an empty list.
            GetLocalActivated = () => ServiceCenter.ActivateService?.ActivateType == Common.Enums.ActivateType.Local;
            GetRunningJob = () => ServiceCenter.JobService?.GetRunningList().Select(p => p.To<JobModel>()).ToList();
        }

        /// <summary>
        /// Each use opens and disposes its own context, so no tracked entities are shared between
        /// calls.
        /// </summary>
        private ConsoleCommunicationContext CreateContext() => new ConsoleCommunicationContext(_connectionString);

        public override Task Init()
        {
            using (var context = CreateContext())
            {
                // Migrate brings the schema up to date before the first read; SaveUser and Logout
                // clear this table before writing, so its first row is the signed-in user.
                context.Database.Migrate();
                _consoleUser = context.ConsoleUsers.FirstOrDefault();
            }
            // Null when no binding has been saved, in which case Start returns without creating a
            // proxy.
            _config = ServiceCenter.ConfigService.GetUserCommonConfig<ConsoleConfigModel>(Sid, Consts.ConsoleSettingFileName);
            return Task.CompletedTask;
        }

        /// <summary>
        /// A robot bound before binds again from its saved binding; the proxy retries a failed
        /// connect on its heartbeat.
        /// </summary>
        public Task Start() => Task.Run(() =>
        {
            // Read once into a local so a concurrent CleanConfig cannot null it between the check
            // and its use.
            var config = _config;
            if (string.IsNullOrEmpty(config?.ConnectionString))
            {
                return;
            }
            // The saved connection string, SKU, robot name and version are handed back as an
            // already bound startup; no bind key is involved.
            _proxy = CreateProxy(config.Version);
            _proxy.Startup(new ConsoleProxyStartupConfig { ConnectionString = config.ConnectionString, IsBound = true, Sku = config.Sku, RobotName = config.RobotName, Version = config.Version });
        });

        /// <summary>
        /// The proxy for the console version, its delegates filled from this service's resolvers and
        /// handlers, read at each call.
        /// </summary>
        private ConsoleBase CreateProxy(ConsoleVersion version)
        {
            var proxy = ConsoleProvider.CreateProxyInstance(version, UserContext, new SystemInfoProvider());
            // A resolver left null gives the proxy null, or false for GetLocalActivated, instead
            // of throwing.
            proxy.GetMachineCode = () => GetMachineCode?.Invoke();
            proxy.GetLocalLicense = () => GetLocalLicense?.Invoke();
            proxy.GetLicenseRaw = () => ServiceCenter.LicenseService.LicenseText;
            proxy.GetLocalActivated = () => GetLocalActivated?.Invoke() == true;
            proxy.GetWindowsUsers = () => GetWindowsUsers?.Invoke();
            proxy.GetRunningJob = () => GetRunningJob?.Invoke();
            // RunJob, StopJob, PrepareRemoteDesktop, UpgradeAsync, SyncConfigReceived,
            // ResyncConfigReceived and OnQueryJobLogsRequested are invoked without a null check,
            // so they must be assigned before the proxy calls them.
            proxy.RunJob = p => RunJob(p);
            proxy.StopJob = p => StopJob(p);
            // Pause and resume go straight to the job service on the thread pool; the returned
            // task completes when that call returns.
            proxy.PauseJob = p => Task.Run(() => ServiceCenter.JobService.Pause(p.JobId));
            proxy.ResumeJob = p => Task.Run(() => ServiceCenter.JobService.Resume(p.JobId));
            proxy.SetPriority = p => SetPriority?.Invoke(p);
            proxy.PrepareRemoteDesktop = p => PrepareRemoteDesktop(p);
            proxy.UpgradeAsync = token => UpgradeAsync(token);
            proxy.SyncConfigReceived = p => SyncConfigReceived(p);
            proxy.ResyncConfigReceived = () => ResyncConfigReceived();
            proxy.QueryJobLogs = (id, query) => OnQueryJobLogsRequested(id, query);
            proxy.GetRobotConfig = () => ServiceCenter.ConfigService.UserConfig;
            // The proxy reads and writes the saved binding through the same methods the service
            // exposes, so both always see one _config.
            proxy.GetConfig = GetConfig;
            proxy.UpdateConfig = SaveConsoleInfo;
            // A fresh Guid on each package update lets anyone holding the earlier PackagesKey see
            // that the console's packages changed.
            proxy.ConsolePackageUpdated = (s, e) => PackagesKey = Guid.NewGuid();
            // Re-raised with this service as the sender, not the proxy.
            proxy.HeartbeatError = (s, e) => HeartbeatError?.Invoke(this, e);
            proxy.OnConnected = (s, e) =>
            {
                // Resends run on the thread pool, so the connect callback and the OnConnected
                // handlers do not wait for the queue to drain.
                Task.Run(RetryRequests);
                OnConnected?.Invoke(this, e);
            };
            proxy.OnUnbindEvent = (s, e) =>
            {
                // The saved binding is removed first, so a restart will not bind again from it.
                CleanConfig();
                // A console activation ends with the binding.
                if (ServiceCenter.ActivateService?.GetActivateConfig()?.ActivateType == Common.Enums.ActivateType.Console)
                {
                    ServiceCenter.ActivateService.Reset();
                }
                OnUnbindEvent?.Invoke(this, e);
            };
            return proxy;
        }

        #region state
        public ConsoleUser ConsoleUser => _consoleUser;
        public string RobotName => _proxy?.RobotName;
        /// <summary>
        /// Every state member reads the current proxy, so after DisposeProxy they report null,
        /// false or Sku.None.
        /// </summary>
        public bool IsBound => _proxy?.IsBound == true;
        public bool IsLicensed => _proxy?.IsLicensed() == true;
        /// <summary>
        /// Starts as a new Guid for each service instance and changes only when the proxy reports a
        /// package update.
        /// </summary>
        public Guid PackagesKey { get; private set; } = Guid.NewGuid();
        public string RobotId => _proxy?.RobotId;
        public Dictionary<string, string> RobotConsoleProperties => _proxy?.Properties;
        public string ApiBaseUrl => _proxy?.ApiBaseUrl;
        public bool IsConnected => _proxy?.IsConnected() == true;
        public string ConnectionString => _proxy?.ConnectionString;
        public ConsoleVersion? ConsoleVersion => _proxy?.Version;
        public Sku ConsoleSku => _proxy?.ConsoleSku ?? Sku.None;
        public bool SupportUploadVideoAsync => _proxy?.SupportUploadVideoAsync == true;
        public string? GetProperty(string key) => _proxy?.GetProperty(key);
        public void CloseRealtimeLogUploading() => _proxy?.CloseRealtimeLogUploading();
        #endregion

        #region handlers and resolvers
        /// <summary>
        /// Plain settable properties rather than events: the owner assigns them, and the service
        /// raises them with itself as the sender.
        /// </summary>
        public EventHandler OnConnected { get; set; }
        public EventHandler<HeartbeatErrorModel> HeartbeatError { get; set; }
        public EventHandler OnUnbindEvent { get; set; }
        public EventHandler<ConsoleUser> ConsoleUserUpdated { get; set; }
        public Func<string> GetMachineCode { get; set; }
        public Func<PrepareRemoteDesktopRequest, Task> PrepareRemoteDesktop { get; set; }
        public Func<CancellationToken, Task> UpgradeAsync { get; set; }
        public Func<List<string>> GetWindowsUsers { get; set; }
        public Func<License> GetLocalLicense { get; set; }
        public Func<bool> GetLocalActivated { get; set; }
        public Func<RunConsoleJobRequest, Task> RunJob { get; set; }
        public Func<AbortJobRequest, Task> StopJob { get; set; }
        public Func<List<JobModel>> GetRunningJob { get; set; }
        public Func<SycnConfigReceivedReq, Task> SyncConfigReceived { get; set; }
        public Func<Task> ResyncConfigReceived { get; set; }
        public Action<string> SetPriority { get; set; }
        public Func<Guid, JobLogQueryDto, Task> OnQueryJobLogsRequested { get; set; }
        #endregion

        #region binding
        /// <summary>
        /// Binds through the proxy of the requested console version (a new one when the version
        /// changes) and keeps the binding while the proxy stays bound.
        /// </summary>
        public void Bind(BindRequest bindRequest)
        {
            // On a first bind _proxy is null and the comparison is true, so a proxy is created; an
            // existing proxy of the same version is reused.
            if (_proxy?.Version != bindRequest.Version)
            {
                // The old proxy is stopped and disposed before its replacement is created.
                DisposeProxy();
                _proxy = CreateProxy(bindRequest.Version);
            }
            _proxy.Bind(new ConsoleConnectDto { BindKey = bindRequest.BindKey, IsActivate = bindRequest.IsActivate, Sku = bindRequest.Sku });
            // If the proxy is not bound once Bind returns, nothing is saved and the earlier
            // _config stays as it was.
            if (_proxy.IsBound)
            {
                // SaveConsoleInfo writes the file and sets _config in one step.
                SaveConsoleInfo(new ConsoleConfigModel
                {
                    ConnectionString = _proxy.ConnectionString,
                    Version = bindRequest.Version,
                    Sku = bindRequest.Sku,
                    RobotName = _proxy.RobotName,
                    ApiUrl = _proxy.ApiBaseUrl,
                    AuthenticationUrl = _proxy.SSOUrl
                });
                // A binding that ended while it was saved (its unbind cleaned first) is not kept.
                if (!_proxy.IsBound)
                {
                    CleanConfig();
                }
            }
        }

        /// <summary>
        /// Only asks the proxy; the saved binding and any console activation are cleared in the
        /// OnUnbindEvent handler set in CreateProxy.
        /// </summary>
        public void Unbind() => _proxy?.Unbind();

        /// <summary>
        /// Stop runs before Dispose; _config is left untouched, so the saved binding survives and
        /// Start would bind again from it.
        /// </summary>
        public void DisposeProxy()
        {
            _proxy?.Stop();
            _proxy?.Dispose();
            _proxy = null;
        }

        public void UpdateWindowsUser()
        {
            // The Windows user list is only pushed while connected; otherwise the call does
            // nothing.
            if (IsConnected)
            {
                _proxy.UpdateWindowsUser();
            }
        }

        public ConsoleConfigModel GetConfig() => _config;

        /// <summary>
        /// Also used as the proxy's UpdateConfig, so the console's own config changes land in the
        /// same file.
        /// </summary>
        public void SaveConsoleInfo(ConsoleConfigModel model)
        {
            // A null or whitespace sid leaves the model's sid unset.
            if (!string.IsNullOrWhiteSpace(Sid))
            {
                model.SetSid(Sid);
            }
            ServiceCenter.ConfigService.SaveUserCommonConfig(Sid, Consts.ConsoleSettingFileName, model);
            _config = model;
        }

        public void CleanConfig()
        {
            // _config is cleared before the file is deleted, so GetConfig returns null even if the
            // delete throws.
            _config = null;
            ServiceCenter.ConfigService.DeleteUserCommonConfig(Sid, Consts.ConsoleSettingFileName);
        }

        public bool CheckVersion() => _proxy?.CheckVersion() == true;

        public string? GetNewVersionDownloadUrl() => _proxy?.GetNewVersionDownloadUrl();

        /// <summary>
        /// Needs a proxy; AcquireTokenForJob and QueryConsoleMarkets reach the console through
        /// this.
        /// </summary>
        public Task<string> GetRobotTokenAsync() => _proxy.GetToken();

        /// <summary>
        /// Without a proxy quota is refused with false; ReleaseQuota below does nothing in the same
        /// case.
        /// </summary>
        public Task<bool> AcquireQuota(CancellationToken token) => _proxy == null ? Task.FromResult(false) : _proxy.AcquireQuota(token);

        public Task ReleaseQuota(CancellationToken token) => _proxy?.ReleaseQuota(token) ?? Task.CompletedTask;
        #endregion

        #region packages, jobs
        /// <summary>
        /// A robot that is not bound has no console packages.
        /// </summary>
        public List<ConsolePackage> GetPackages(GetConsolePackagesRequest req) => IsBound ? _proxy.GetPackages(req) : new List<ConsolePackage>();

        /// <summary>
        /// Like GetPackages, an unbound robot gets an empty list.
        /// </summary>
        public List<ConsolePackageVersion> GetPackageVersions(string packageId) => IsBound ? _proxy.GetPackageVersions(packageId) : new List<ConsolePackageVersion>();

        public Task DownloadDgs(DownloadDgsRequest req) => _proxy.DownloadDgs(req);

        public void ReportJobStepResult(JobStepResultDto result) => _proxy?.ReportJobStepResult(result);

        /// <summary>
        /// The job's custom properties travel with each log line.
        /// </summary>
        public void ReportJobLog(BaseInternalJob job, JobLog log) => _proxy?.ReportJobLog(new ReportJobLogToConsoleRequest { JobLog = log, CustomProperties = job.CustomProperties });

        public Task ReportLogsQueryResult(Guid requestId, JobLogQueryResultDto queryResult) => _proxy.ReportJobLogsQueryResult(requestId, queryResult);

        public Task ReportJobPausedAsync(JobPausedRequest req) => _proxy?.ReportJobPausedAsync(req) ?? Task.CompletedTask;

        public Task ReportJobResumedAsync(JobResumedRequest req) => _proxy?.ReportJobResumedAsync(req) ?? Task.CompletedTask;

        public Task<ImpersonationTokenModel> AcquireImpersonationToken(AcquireImpersonationTokenRequest req, CancellationToken token = default) => _proxy.AcquireImpersonationToken(req, token);

        /// <summary>
        /// A result that cannot be sent waits in the retry queue.
        /// </summary>
        public async Task ReportJobResult(JobResult result)
        {
            // Without a proxy nothing is sent and nothing is queued.
            if (_proxy == null)
            {
                return;
            }
            try
            {
                // The first send passes false; RetryRequests passes true when it sends the same
                // result again.
                await _proxy.ReportJobResult(result, false);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "report job result failed, it waits to be sent again");
                // The result is stored as JSON for RetryRequests to send once the proxy connects
                // again.
                AddRequestRecord(ConsoleRetryApi.ReportResult, result);
            }
        }

        public async Task ReportJobStart(BaseInternalJob job, CancellationToken token = default)
        {
            if (_proxy == null)
            {
                return;
            }
            // Built before the try so the exact object that failed is the one queued.
            var dto = new ReportJobStartDto
            {
                JobId = job.JobId,
                SourceJobId = job.SourceJobId,
                Arguments = job.Arguments?.ToList(),
                User = ConsoleUser,
                JobStartTime = job.JobStartTime ?? DateTime.Now,
                Name = job.Name,
                PackageName = job.PackageName,
                PackageVersion = job.PackageVersion,
                Source = job.Source,
                TriggeredType = job.TriggeredType,
                TaskSchedulerId = job.TriggeredType == Common.Enums.JobTriggeredType.TaskScheduler ? job.TaskSchedulerId : null,
                TaskSchedulerName = job.TaskSchedulerName,
                RunAsAdmin = job.RunAsAdmin,
                Timeout = job.Timeout,
                PackageId = job.PackageId,
                PackageVersionId = job.PackageVersionId
            };
            try
            {
                await _proxy.ReportJobStart(dto, token);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "report job start failed, it waits to be sent again");
                AddRequestRecord(ConsoleRetryApi.ReportStart, dto);
            }
        }

        /// <summary>
        /// The console's id of the uploaded video, or null; a failed upload waits in the retry queue.
        /// </summary>
        public async Task<string> UploadVideoFile(string jobId, string videoPath)
        {
            if (_proxy == null)
            {
                return null;
            }
            var model = new UploadFileModel { FileFullName = videoPath, JobId = jobId };
            // Stays null both when the upload throws and when it returns null, and either case
            // queues the upload.
            string videoId = null;
            try
            {
                videoId = await _proxy.UploadVideoFile(model);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "upload video failed, it waits to be sent again");
            }
            if (videoId == null)
            {
                AddRequestRecord(ConsoleRetryApi.UploadVideo, model);
            }
            return videoId;
        }

        public async Task UpdateJobVideoResultAsync(string jobId, string videoId)
        {
            if (_proxy == null)
            {
                return;
            }
            try
            {
                await _proxy.UpdateJobVideoResultAsync(jobId, videoId);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "update job video failed, it waits to be sent again");
                // Stored as a two-element array, jobId then videoId, which RetryRequests reads
                // back as ids[0] and ids[1].
                AddRequestRecord(ConsoleRetryApi.UpdateResultVideoId, new[] { jobId, videoId });
            }
        }

        /// <summary>
        /// Uploads the job's log files once the console takes log files, then tells it which.
        /// </summary>
        public void TriggerJobLogFileUpload(string sid, BaseInternalJob job)
        {
            // Returns at once when there is no proxy, the proxy does not take log files, or the
            // JobId is not a Guid.
            var proxy = _proxy;
            if (proxy?.SupportLogFileUpload != true || !Guid.TryParse(job.JobId, out var runInstanceId))
            {
                return;
            }
            Task.Run(async () =>
            {
                var uploaded = new List<string>();
                // Files that do not exist are skipped rather than failing the upload.
                foreach (var file in new[] { job.LogFileFullName, job.BusinessLogFileFullName }.Where(File.Exists))
                {
                    // FileShare.ReadWrite lets the log be read while its writer still holds it
                    // open.
                    using (var stream = File.Open(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        // Only files the proxy accepts are named; ReportLogUploaded is sent even
                        // when the list is empty.
                        if (await proxy.UploadLogFile(runInstanceId, Path.GetFileName(file), stream))
                        {
                            uploaded.Add(Path.GetFileName(file));
                        }
                    }
                }
                await proxy.ReportLogUploaded(runInstanceId, uploaded);
            }).ContinueWith(t => _logger.Error(t.Exception, "job log upload failed"), TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// The robot token is fetched first, then the impersonation token for the user id stored in
        /// the job's properties.
        /// </summary>
        public async Task<JobTokenModel> AcquireTokenForJob(BaseInternalJob job) => new JobTokenModel
        {
            Token = await GetRobotTokenAsync(),
            ImpersonationToken = await AcquireImpersonationToken(new AcquireImpersonationTokenRequest { JobId = job.JobId, UserId = job.GetProperty(ConsoleConsts.CustomProperty.TriggeredByUserId) })
        };

        public async Task<List<ConsoleMarketModel>> QueryConsoleMarkets(BaseInternalJob job, CancellationToken token = default)
        {
            var jobToken = await AcquireTokenForJob(job);
            // A new API object is built per call from the proxy's version and URLs, and the
            // proxy's properties are copied into a new dictionary passed to it.
            return await ConsoleProvider.CreateApiInstance(_proxy.Version, _proxy.ApiBaseUrl, _proxy.SSOUrl)
                .QueryConsoleMarkets(jobToken.Token, jobToken.ImpersonationToken?.Token, new Dictionary<string, string>(_proxy.Properties), token);
        }
        #endregion

        #region retry queue
        private void AddRequestRecord(ConsoleRetryApi api, object request)
        {
            // Each record is written in its own context and saved at once, so a queued report
            // survives a restart.
            using (var context = CreateContext())
            {
                // The robot id, version and SKU are stored with the request; RetryRequests resends
                // only records whose RobotId matches the current proxy.
                context.ConsoleRequestRecords.Add(new ConsoleRequestRecord { RobotId = RobotId, ConsoleVersion = _proxy.Version, ConsoleRobotSku = ConsoleSku, RetryApi = api, RequestJson = JsonConvert.SerializeObject(request) });
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Sends the waiting reports of the bound robot again; those sent leave the queue.
        /// </summary>
        private async Task RetryRequests()
        {
            // Copied so every record in this pass is sent through one proxy.
            var proxy = _proxy;
            using (var context = CreateContext())
            {
                // ToList loads the records before the loop, so removing them inside it does not
                // disturb the query.
                foreach (var record in context.ConsoleRequestRecords.Where(p => p.RobotId == proxy.RobotId).ToList())
                {
                    try
                    {
                        switch (record.RetryApi)
                        {
                            case ConsoleRetryApi.ReportResult:
                                // Sent with true, unlike the first attempt in ReportJobResult.
                                await proxy.ReportJobResult(JsonConvert.DeserializeObject<JobResult>(record.RequestJson), true);
                                break;
                            case ConsoleRetryApi.ReportStart:
                                await proxy.ReportJobStart(JsonConvert.DeserializeObject<ReportJobStartDto>(record.RequestJson));
                                break;
                            case ConsoleRetryApi.UploadVideo:
                                var model = JsonConvert.DeserializeObject<UploadFileModel>(record.RequestJson);
                                // A null video id is turned into an exception so the record stays
                                // queued and its retry count goes up.
                                var videoId = await proxy.UploadVideoFile(model) ?? throw new IOException("video upload failed");
                                // One upload record covers both steps: the upload and then telling
                                // the console the video id.
                                await proxy.UpdateJobVideoResultAsync(model.JobId, videoId);
                                break;
                            case ConsoleRetryApi.UpdateResultVideoId:
                                var ids = JsonConvert.DeserializeObject<string[]>(record.RequestJson);
                                await proxy.UpdateJobVideoResultAsync(ids[0], ids[1]);
                                break;
                        }
                        // Removal is only marked here; nothing is written until SaveChanges after
                        // the loop. With three records where the second throws, the first and
                        // third are deleted and the second is saved with RetryCount raised by one.
                        context.ConsoleRequestRecords.Remove(record);
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex, "resend {0} failed", record.RetryApi);
                        record.RetryCount++;
                        record.LastRetryTime = DateTime.Now;
                    }
                }
                context.SaveChanges();
            }
        }
        #endregion

        #region sync
        /// <summary>
        /// The signed-in console user is sent with the config.
        /// </summary>
        public Task SyncConfig(UserConfigModel config, CancellationToken token = default) => _proxy?.SyncConfig(new SyncConfigRequest { Config = config, User = ConsoleUser }, token) ?? Task.CompletedTask;

        /// <summary>
        /// With no scheduler service the proxy is given null instead of a list.
        /// </summary>
        public Task SyncTaskScheduler(CancellationToken token = default) => _proxy?.SyncTaskScheduler(ServiceCenter.SchedulerService?.Query(), token) ?? Task.CompletedTask;

        public async Task<List<GlobalTaskSchedulerModel>?> QueryConsoleTaskScheduler(bool needRefresh = false, CancellationToken token = default)
        {
            // The first call loads the cache; later calls return it unless needRefresh is true or
            // the last load found the robot disconnected.
            if (needRefresh || _consoleTaskSchedulers == null)
            {
                await RefreshConsoleTaskScheduler(token);
            }
            return _consoleTaskSchedulers;
        }

        public async Task RefreshConsoleTaskScheduler(CancellationToken token = default)
        {
            // Disconnected gives null, which makes the next QueryConsoleTaskScheduler try again.
            _consoleTaskSchedulers = IsConnected ? await _proxy.QueryConsoleTaskScheduler(null, token) : null;
        }

        /// <summary>
        /// Only times strictly after the given time count. With runs at 10:00 and 12:00 and time
        /// 11:00, the 12:00 scheduler is returned; with no cache or no later run, null.
        /// </summary>
        public GlobalTaskSchedulerModel? GetNextConsoleTaskScheduler(DateTime? time) =>
            _consoleTaskSchedulers?.Where(p => p.NextRunTime > (time ?? DateTime.Now)).OrderBy(p => p.NextRunTime).FirstOrDefault();
        #endregion

        #region console users
        /// <summary>
        /// The console API of the signed-in user; without one the console answers not signed in.
        /// </summary>
        private ConsoleApiBase GetApi(ConsoleUser user) => user == null ? throw new ConsoleException(ConsoleErrorCode.User_NotLogin) :
            _api ??= ConsoleProvider.CreateApiInstance(ConsoleVersion ?? _config?.Version ?? ConsoleVersionHelper.EnterpriseVersion, user.ApiUrl, user.AuthenticationUrl);

        public async Task Login(ConsoleLoginRequest req, CancellationToken token = default)
        {
            // A new API for the request's version and URLs is used rather than the cached one;
            // SaveUser caches it once the user is saved.
            var api = ConsoleProvider.CreateApiInstance(req.ConsoleVersion, req.ApiUrl, req.AuthenticationUrl);
            var res = await api.Login(new LoginRequest { Account = req.Account, Password = req.Password, Properties = req.Properties }, token);
            // The request's properties are kept with the response, and the password only when
            // SavePassword is set.
            res.Properties = req.Properties;
            res.Password = req.SavePassword ? req.Password : null;
            await SaveUser(api, res, false, token);
        }

        public void ThirdLogin(ConsoleLoginRequest req, LoginResponse res)
        {
            var api = ConsoleProvider.CreateApiInstance(req.ConsoleVersion, req.ApiUrl, req.AuthenticationUrl);
            // Blocks the caller until SaveUser completes, including the user info request.
            SaveUser(api, api.ThirdLogin(res), true, default).GetAwaiter().GetResult();
        }

        /// <summary>
        /// The signed-in user replaces the one before and is added to the users signed in before.
        /// </summary>
        private async Task SaveUser(ConsoleApiBase api, LoginResponse res, bool isThirdLogin, CancellationToken token)
        {
            var user = new ConsoleUser
            {
                ApiUrl = res.ApiUrl,
                AuthenticationUrl = res.AuthenticationUrl,
                Account = res.Account,
                Password = res.Password,
                Token = res.Token,
                RefreshToken = res.RefreshToken,
                AcquireTime = res.AcquireTime,
                TokenExpireIn = res.TokenExpireIn,
                IsThirdLogin = isThirdLogin
            };
            // Properties from the login come first and the user info's extension info is combined
            // in after them.
            user.CombineProperties(res.Properties);
            // The user info is fetched before any database change, so a failure here leaves the
            // stored user as it was.
            var info = await api.GetUserInfo(user, user.Token, token);
            user.UserId = info.UserId;
            user.UserName = info.UserName;
            user.Email = info.Email;
            user.PhoneNumber = info.PhoneNumber;
            user.AvatarUrl = info.AvatarUrl;
            user.CombineProperties(info.UserExtensionInfo);
            var history = user.ToHistoryUser();
            history.LoginTime = DateTime.Now;
            using (var context = CreateContext())
            {
                // Every current user row is removed, and earlier history rows for the same account
                // and API URL are replaced by the new one.
                context.ConsoleUsers.RemoveRange(context.ConsoleUsers);
                context.HistoryConsoleUsers.RemoveRange(context.HistoryConsoleUsers.Where(p => p.Account == user.Account && p.ApiUrl == user.ApiUrl));
                context.ConsoleUsers.Add(user);
                context.HistoryConsoleUsers.Add(history);
                context.SaveChanges();
            }
            // The in-memory fields change only after the rows are saved.
            _api = api;
            _consoleUser = user;
            ConsoleUserUpdated?.Invoke(this, user);
        }

        public Task Logout(CancellationToken token = default)
        {
            using (var context = CreateContext())
            {
                // Only the current user is removed; history rows stay, so GetLastUser still finds
                // the last account.
                context.ConsoleUsers.RemoveRange(context.ConsoleUsers);
                context.SaveChanges();
            }
            _consoleUser = null;
            _api = null;
            return Task.CompletedTask;
        }

        public async Task RefreshConsoleUser(CancellationToken token = default)
        {
            var user = _consoleUser;
            if (user == null)
            {
                return;
            }
            // The refresh token is kept when the response carries none; the other token fields are
            // replaced.
            var res = await GetApi(user).RefreshToken(user.RefreshToken, token);
            user.Token = res.Token;
            user.RefreshToken = res.RefreshToken ?? user.RefreshToken;
            user.AcquireTime = res.AcquireTime;
            user.TokenExpireIn = res.TokenExpireIn;
            using (var context = CreateContext())
            {
                // Update writes the whole user row by its key.
                context.ConsoleUsers.Update(user);
                context.SaveChanges();
            }
            ConsoleUserUpdated?.Invoke(this, user);
        }

        /// <summary>
        /// The signed-in user's token, refreshed first once it has expired; null without a user.
        /// </summary>
        public async Task<string> GetCurrentUserToken(CancellationToken token = default)
        {
            if (_consoleUser != null && !_consoleUser.IsTokenValid())
            {
                await RefreshConsoleUser(token);
            }
            return _consoleUser?.Token;
        }

        public Task<HistoryConsoleUser?> GetLastUser(CancellationToken token = default)
        {
            using (var context = CreateContext())
            {
                // The newest login by LoginTime; FirstOrDefault runs before the context is
                // disposed.
                return Task.FromResult(context.HistoryConsoleUsers.OrderByDescending(p => p.LoginTime).FirstOrDefault());
            }
        }

        /// <summary>
        /// GetApi is evaluated before the token is fetched, so without a signed-in user it throws
        /// User_NotLogin before any refresh.
        /// </summary>
        public async Task<string> GetConsoleData(string dataType, string id, string? sessionId = null, CancellationToken token = default) =>
            await GetApi(_consoleUser).GetConsoleData(dataType, id, await GetCurrentUserToken(token), token);

        public async Task<string> QueryConsoleData(string dataType, QueryConsoleDataRequest req, string? sessionId = null, CancellationToken token = default) =>
            await GetApi(_consoleUser).QueryConsoleData(dataType, req, await GetCurrentUserToken(token), token);

        public async Task<string> SendConsoleOperation(string operationType, SendConsoleOperationRequest operationData, string? sessionId = null, CancellationToken token = default) =>
            await GetApi(_consoleUser).SendConsoleOperation(operationType, operationData, await GetCurrentUserToken(token), token);
        #endregion
    }
}
