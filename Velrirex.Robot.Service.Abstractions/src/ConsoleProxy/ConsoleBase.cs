/*
 * Abstract robot-side client for a console, where subclasses supply the console traffic: binding,
 * reporting, packages, quotas, uploads and the Heartbeat body. The base class holds the binding
 * state, a string property map and a background heartbeat loop. Startup copies the config into
 * that state, calls the OnStartup hook and then starts a loop that calls Heartbeat every
 * HeartBeatInterval milliseconds until Stop cancels it. Unbind clears the binding, stops the loop
 * and raises OnUnbindEvent. Public delegate fields let the owner plug in callbacks for jobs,
 * configuration, licensing and machine data, and Dispose stops the loop and frees its token
 * source.
 */
using Velrirex.Robot.Common;
using Velrirex.Robot.Common.Enums;
using Velrirex.Robot.Common.Helpers;
using Velrirex.Robot.Service.Abstractions.ConsoleProxy.Dto;
using Velrirex.Robot.Service.Abstractions.Dto;
using Velrirex.Robot.Service.Abstractions.Entity;
using Velrirex.Robot.Service.Abstractions.Model;
using Velrirex.Robot.Service.Abstractions.Worker.Console.Dto;
using Velrirex.Robot.Service.Abstractions.Worker.Console.Model;
using Velrirex.Robot.Workflow;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Velrirex.Robot.Service.Abstractions.ConsoleProxy
{
    public abstract class ConsoleBase : IDisposable
    {
        /// <summary>
        /// This is the number of milliseconds passed to Task.Delay between heartbeats. Startup
        /// replaces the 5000 default with the config value, and a value of 0 makes heartbeats run
        /// back to back.
        /// </summary>
        public int HeartBeatInterval { get; set; } = 5000;
        protected ISystemInfoProvider SystemInfoProvider { get; }
        /// <summary>
        /// A null system info provider throws ArgumentNullException, but a null user context is
        /// accepted, and WindowsUserName then reads as null.
        /// </summary>
        protected ConsoleBase(Worker.UserContext context, ISystemInfoProvider systemInfoProvider)
        {
            UserContext = context;
            SystemInfoProvider = systemInfoProvider ?? throw new ArgumentNullException(nameof(systemInfoProvider));
        }
        public string WindowsUserName { get { return UserContext?.WindowsUserName; } }

        public int? MessageSizeLimit { get; protected set; }

        public bool HasNewVersion { get; protected set; }
        public string RobotId { get; protected set; }
        public abstract bool SupportUploadVideoAsync { get; }
        public abstract bool SupportLogFileUpload { get; }
        public string ConnectionString { get; protected set; }

        public bool IsBound { get; protected set; } = false;
        private readonly Dictionary<string, string> _properties = new Dictionary<string, string>();
        /// <summary>
        /// This returns the live dictionary rather than a copy, so changes made through it are seen
        /// by GetProperty and PropertyContains.
        /// </summary>
        public Dictionary<string, string> Properties { get { return _properties; } }
        protected virtual void InitProperty()
        {
        }
        public virtual void SetProperty(string key, string value)
        {
            // Indexer assignment adds a new key or overwrites an existing one, so a duplicate key
            // does not throw.
            _properties[key] = value;
        }
        public bool PropertyContains(string key)
        {
            return _properties.ContainsKey(key);
        }
        public virtual string GetProperty(string key)
        {
            // A missing key returns null instead of throwing, while a null key makes the
            // dictionary throw ArgumentNullException.
            return _properties.TryGetValue(key, out string v) ? v : null;
        }

        /// <summary>
        /// These are public delegate fields that the owner assigns. Of them, the base class itself
        /// invokes only GetMachineCode, GetLocalActivated, HeartbeatError and OnUnbindEvent, each
        /// behind a null check.
        /// </summary>
        public System.EventHandler<ConsoleRefreshDataType> OnRefreshReceived;
        public System.EventHandler OnConnected;
        public System.EventHandler<HeartbeatErrorModel> HeartbeatError;
        public System.EventHandler<string> ConsolePackageUpdated;
        public System.Func<List<string>> GetWindowsUsers;
        /// <summary>
        /// This is null when no GetMachineCode callback is assigned.
        /// </summary>
        protected string MachineCode { get { return GetMachineCode?.Invoke(); } }
        public System.Func<License> GetLocalLicense;
        public System.Func<string> GetLicenseRaw;
        public System.Func<bool> GetLocalActivated;
        public System.Func<Service.Dto.RunConsoleJobRequest, Task> RunJob;
        public System.Func<AbortJobRequest, Task> StopJob;

        public System.Func<List<JobModel>> GetRunningJob;
        public System.Action<string> SetPriority;
        public virtual string RobotName { get; protected set; }

        public System.EventHandler OnUnbindEvent;
        public System.Func<string> GetMachineCode;
        public System.Func<ConsoleConfigModel> GetConfig;
        public System.Action<ConsoleConfigModel> UpdateConfig;
        public System.Func<PrepareRemoteDesktopRequest, Task> PrepareRemoteDesktop;

        public Sku ConsoleSku { get; protected set; }
        public System.Func<CancellationToken, Task> UpgradeAsync;
        public bool IsLocalActivated
        {
            // This reports false when no GetLocalActivated callback is assigned.
            get { return this.GetLocalActivated?.Invoke() ?? false; }
        }

        public virtual void Unbind()
        {
            // The binding state is cleared before Stop runs, and the finally block still raises
            // OnUnbindEvent if Stop throws.
            this.RobotName = null;
            this.ConnectionString = null;
            this.IsBound = false;
            try
            {
                this.Stop();
            }
            finally
            {
                OnUnbindEvent?.Invoke(this, new EventArgs());
            }
        }
        public System.Action<Guid> PrepareRealtimeLogUploadingAsync;
        public virtual Task PrepareRealtimeLogUploading(Guid runInstanceId)
        {
            return Task.CompletedTask;
        }

        public System.Func<PauseJobRequest, Task> PauseJob;

        public System.Func<ResumeJobRequest, Task> ResumeJob;

        public System.Func<SycnConfigReceivedReq, Task> SyncConfigReceived;
        public System.Func<Task> ResyncConfigReceived;
        public abstract ConsoleVersion Version { get; }

        public abstract string ApiBaseUrl { get; }
        public abstract string SSOUrl { get; }
        public abstract bool IsLicensed();

        public abstract bool IsConnected();
        public abstract void Bind(ConsoleConnectDto bindRequest);
        /// <summary>
        /// Each read calls VersionHelper.GetCurrentVersion and returns its FileVersion.
        /// </summary>
        public string RobotVersion { get => VersionHelper.GetCurrentVersion().FileVersion; }
        public abstract Task<string> GetToken();
        public abstract void ReportJobLog(ReportJobLogToConsoleRequest req);
        public abstract Task ReportJobResult(JobResult result, bool isRetry, CancellationToken token = default(CancellationToken));
        public abstract Task ReportJobStart(ReportJobStartDto dto, CancellationToken token = default(CancellationToken));
        public abstract List<ConsolePackage> GetPackages(Service.Dto.GetConsolePackagesRequest req);
        public abstract List<ConsolePackageVersion> GetPackageVersions(string packageId);

        public abstract bool CheckVersion();
        public abstract string GetNewVersionDownloadUrl();
        public abstract void ReportJobStepResult(CommonDto.JobStepResultDto req);
        public abstract Task DownloadDgs(DownloadDgsRequest req);
        private Task _heartbeatTask;
        private CancellationTokenSource _heartbeatCancellationTokenSource;
        protected abstract Task Heartbeat();

        virtual public bool IsUpgrading { get; set; }

        /// <summary>
        /// The loop runs until cts is cancelled. Cancellation is checked only at the top, so a stop
        /// takes effect once the current heartbeat and its delay finish.
        /// </summary>
        private async Task HeartbeatLoop(CancellationTokenSource cts)
        {
            while (!cts.IsCancellationRequested)
            {
                try
                {
                    await Heartbeat();
                }
                catch (Exception e)
                {
                    // Heartbeat failures are reported through HeartbeatError instead of being
                    // thrown, so one failure does not end the loop. An exception from an event
                    // handler is swallowed for the same reason.
                    try
                    {
                        HeartbeatError?.Invoke(this, new HeartbeatErrorModel
                        {
                            Exception = e,
                            Message = "Base heartbeat exception occured",
                        });
                    }
                    catch
                    {

                    }
                }
                finally
                {
                    // The delay is in finally, so it follows both successful and failed heartbeats
                    // and a failing console is not retried in a tight loop.
                    await Task.Delay(this.HeartBeatInterval);
                }

            }
        }
        /// <summary>
        /// Each call creates a new token source and cancels the one before, so only one loop runs.
        /// </summary>
        protected virtual void StartHeartbeat()
        {
            this._heartbeatCancellationTokenSource?.Cancel();
            var cts = this._heartbeatCancellationTokenSource = new CancellationTokenSource();
            // The token given to StartNew only prevents a start that is already cancelled; once
            // running, the loop watches cts itself.
            _heartbeatTask = Task.Factory.StartNew(() => HeartbeatLoop(cts), cts.Token);
        }

        public void Startup(ConsoleProxyStartupConfig conf)
        {
            // A null config throws InvalidOperationException rather than ArgumentNullException.
            if (conf == null)
            {
                throw new InvalidOperationException("conf can't be null");
            }
            this.RobotName = conf.RobotName;
            this.ConsoleSku = conf.Sku;
            this.ConnectionString = conf.ConnectionString;
            this.IsBound = conf.IsBound;
            this.HeartBeatInterval = conf.HeartbeatInterval;
            // OnStartup runs after the fields are set and before the first heartbeat, so overrides
            // can read the config-derived state and prepare what Heartbeat needs.
            OnStartup(conf);
            StartHeartbeat();
        }
        protected virtual void OnStartup(ConsoleProxyStartupConfig conf)
        {

        }
        public virtual void Stop()
        {
            // Cancelling only when no cancellation is pending lets Stop be called more than once.
            // The token source is kept so StartHeartbeat can cancel it, and nulling the task makes
            // a later Dispose skip it.
            if (_heartbeatCancellationTokenSource != null && !_heartbeatCancellationTokenSource.IsCancellationRequested)
            {
                _heartbeatCancellationTokenSource?.Cancel();
            }
            _heartbeatTask = null;
        }

        public virtual void Dispose()
        {
            _heartbeatTask?.Dispose();
            // The loop is cancelled before its token source is disposed, so it ends with the console.
            Stop();
            _heartbeatCancellationTokenSource?.Dispose();
        }

        public abstract void UpdateWindowsUser();
        public abstract Task<string> UploadVideoFile(UploadFileModel req);
        public abstract Task UpdateJobVideoResultAsync(string jobId, string videoId);
        public abstract Task<bool> AcquireQuota(CancellationToken token);
        public abstract Task ReleaseQuota(CancellationToken token);

        public abstract Task ReportJobPausedAsync(JobPausedRequest req);

        public abstract Task ReportJobResumedAsync(JobResumedRequest req);

        public abstract Task SyncConfig(SyncConfigRequest model, CancellationToken token);

        public abstract Task SyncTaskScheduler(List<Entity.TaskScheduler> tasks, CancellationToken token);
        public abstract Task<List<GlobalTaskSchedulerModel>> QueryConsoleTaskScheduler(QueryConsoleTaskSchedulerRequest req, CancellationToken token);
        public abstract Task<ImpersonationTokenModel> AcquireImpersonationToken(AcquireImpersonationTokenRequest req, CancellationToken token);

        public System.Func<UserConfig> GetRobotConfig;
        protected Worker.UserContext UserContext { get; }
        public System.Func<Guid, Service.Dto.JobLogQueryDto, Task> QueryJobLogs;
        public abstract Task ReportJobLogsQueryResult(Guid requestId, Service.Dto.JobLogQueryResultDto queryResult);
        public System.Func<Task<SessionState>> GetSessionState;
        public abstract Task<bool> UploadLogFile(Guid runInstanceId, string logFile, Stream stream);
        public abstract Task<string> UploadSnapshot(Guid runInstanceId, string screenShotPath);
        public abstract Task<bool> ReportLogUploaded(Guid runInstanceId, IList<string> logCategories);
        public abstract Task<bool> TestRunInstanceExistAsync(Guid runInstanceId);
        public abstract Task CloseRealtimeLogUploading();
    }

    public class ConsoleConsts
    {
        /// <summary>
        /// String constants for key names, with V3 and V4 nested groups holding the resource group,
        /// tenant, department and company id keys.
        /// </summary>
        public static class CustomProperty
        {
            public const string TokenKey = "AccessToken";
            public const string ConsoleTriggeredInfoKey = "ConsoleTriggeredInfo";
            public const string TriggeredByUserId = "TriggeredByUserId";
            public const string UploadFileLog = "UploadFileLog";
            public const string PackageHashValue = "PackageHashValue";

            public static class V3
            {
                public const string ResourceGroupIdKey = "ResourceGroupId";
                public const string TenantIdKey = "TenantId";
            }

            public static class V4
            {
                public const string DepartmentIdKey = "DepartmentId";
                public const string CompanyIdKey = "CompanyId";
            }
        }
    }
}
