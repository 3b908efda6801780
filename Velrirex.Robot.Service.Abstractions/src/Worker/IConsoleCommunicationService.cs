/*
 * Defines the robot's link to a console: identity and binding state, login and logout, bind and
 * unbind, generic data queries and operations, job start, step, result and log reporting, video
 * upload, quota, and config and task-scheduler sync. Members in the resolver region are delegate
 * properties the host assigns, through which this service can reach host functions such as running
 * or stopping a job, listing Windows users or upgrading. Connection changes surface through
 * OnConnected, HeartbeatError, OnUnbindEvent and ConsoleUserUpdated. It extends
 * IAsyncStartService, so both Init and an awaitable Start belong to it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Velrirex.Robot.Common;
using Velrirex.Robot.Service.Abstractions.Entity;
using Velrirex.Robot.Service.Abstractions.Model;
using Velrirex.Robot.Service.Abstractions.CommonDto;
using Velrirex.Robot.Service.Abstractions.Service.Dto;
using Velrirex.Robot.Service.Abstractions.Worker.Console.Dto;
using Velrirex.Robot.Service.Abstractions.Worker.Console.Model;
using Velrirex.Robot.Service.Abstractions.ConsoleProxy.Dto;
using Velrirex.Robot.Service.Abstractions.Service.ConsoleCommunication.Dto;

namespace Velrirex.Robot.Service.Abstractions.Worker
{
    public interface IConsoleCommunicationService : IAsyncStartService
    {
        ConsoleUser ConsoleUser { get; }
        string RobotName { get; }
        bool IsBound { get; }
        /// <summary>
        /// The console has granted this robot a licence.
        /// </summary>
        bool IsLicensed { get; }
        /// <summary>
        /// ILocalPackageService also declares PackagesKey with the same Guid type.
        /// </summary>
        Guid PackagesKey { get; }
        string RobotId { get; }
        Dictionary<string, string> RobotConsoleProperties { get; }
        string ApiBaseUrl { get; }
        bool IsConnected { get; }
        string ConnectionString { get; }
        ConsoleVersion? ConsoleVersion { get; }
        Sku ConsoleSku { get; }
        bool SupportUploadVideoAsync { get; }
        /// <summary>
        /// The return type is a nullable string, so callers must handle a null result.
        /// </summary>
        string? GetProperty(string key);

        /// <summary>
        /// stop pending log upload, turn to sending remains
        /// </summary>
        void CloseRealtimeLogUploading();


        #region delegate, proxy lost connect,heartbeat error, unbind event(~force logout)
        /// <summary>
        /// 已经登陆 并且 触发心跳成功
        /// </summary>
        EventHandler OnConnected { get; set; }
        /// <summary>
        /// These notification members are settable delegate properties, not C# events, so =
        /// replaces any earlier handler while += combines them.
        /// </summary>
        EventHandler<HeartbeatErrorModel> HeartbeatError { get; set; }
        EventHandler OnUnbindEvent { get; set; }
        #endregion

        /// <summary>
        /// 当console user 更新（心跳接口/绑定接口）
        /// </summary>
        EventHandler<ConsoleUser> ConsoleUserUpdated { get; set; }

        #region resolver 
        /// <summary>
        /// Every resolver below is a plain read-write property, so it can be swapped at any time.
        /// Callers should check for null before invoking one.
        /// </summary>
        Func<string> GetMachineCode { get; set; }
        Func<PrepareRemoteDesktopRequest, Task> PrepareRemoteDesktop { get; set; }
        Func<CancellationToken, Task> UpgradeAsync { get; set; }
        Func<List<string>> GetWindowsUsers { get; set; }
        Func<License> GetLocalLicense { get; set; }
        Func<bool> GetLocalActivated { get; set; }
        Func<RunConsoleJobRequest, Task> RunJob { get; set; }
        Func<AbortJobRequest, Task> StopJob { get; set; } 
        Func<List<JobModel>> GetRunningJob { get; set; }
        Func<SycnConfigReceivedReq, Task> SyncConfigReceived { get; set; }
        Func<Task> ResyncConfigReceived { get; set; }
        /// <summary>
        /// SetPriority is the only Action in this region. All the other resolvers are Func
        /// delegates, and seven of them return a Task.
        /// </summary>
        Action<string> SetPriority { get; set; }
        /// <summary>
        /// This callback and ReportLogsQueryResult both carry a Guid, which the report names
        /// requestId, tying a log query to the result reported for it.
        /// </summary>
        Func<Guid, JobLogQueryDto, Task> OnQueryJobLogsRequested { get; set; }
        #endregion

        Task RefreshConsoleUser(CancellationToken token = default);
        Task Login(ConsoleLoginRequest req, CancellationToken token = default);
        /// <summary>
        /// Unlike the async Login, ThirdLogin is synchronous and takes a LoginResponse supplied by
        /// the caller alongside the request.
        /// </summary>
        void ThirdLogin(ConsoleLoginRequest req, LoginResponse res);
        Task Logout(CancellationToken token = default);
        /// <summary>
        /// GetConsoleData, QueryConsoleData and SendConsoleOperation each take a string type
        /// selector and an optional sessionId that defaults to null, and return a raw string for
        /// the caller to interpret.
        /// </summary>
        Task<string> GetConsoleData(string dataType, string id, string? sessionId = null, CancellationToken token = default);
        Task<string> QueryConsoleData(string dataType, QueryConsoleDataRequest req, string? sessionId = null, CancellationToken token = default);
        Task<string> SendConsoleOperation(string operationType, SendConsoleOperationRequest operationData, string? sessionId = null, CancellationToken token = default);
        void Unbind();
        void DisposeProxy();
        /// <summary>
        /// Bind and Unbind are synchronous, while Login and Logout are awaitable and cancellable.
        /// </summary>
        void Bind(BindRequest bindRequest);
        List<ConsolePackage> GetPackages(GetConsolePackagesRequest req);
        List<ConsolePackageVersion> GetPackageVersions(string packageId);
        void ReportJobStepResult(JobStepResultDto result);
        void UpdateWindowsUser();
        /// <summary>
        /// real time upload job log
        /// </summary>
        /// <param name="job"></param>
        /// <param name="log"></param>
        void ReportJobLog(BaseInternalJob job, JobLog log);

        /// <summary>
        /// CheckVersion returns only a bool. GetNewVersionDownloadUrl returns a nullable string, so
        /// a null result must be handled.
        /// </summary>
        bool CheckVersion();
        string? GetNewVersionDownloadUrl();
        Task DownloadDgs(DownloadDgsRequest req);
        Task ReportJobResult(JobResult result);
        Task ReportJobStart(BaseInternalJob job,CancellationToken token = default);
        Task<string> GetRobotTokenAsync();
        /// <summary>
        /// UploadVideoFile returns a string, and UpdateJobVideoResultAsync takes a jobId and a
        /// videoId. SupportUploadVideoAsync is exposed as a separate flag.
        /// </summary>
        Task<string> UploadVideoFile(string jobId, string videoPath);
        Task UpdateJobVideoResultAsync(string jobId, string videoId);
        void CleanConfig();

        void SaveConsoleInfo(ConsoleConfigModel model);
        ConsoleConfigModel GetConfig();

        /// <summary>
        /// These quota methods have the same signatures as those on IActivateService.
        /// </summary>
        Task<bool> AcquireQuota(CancellationToken token);
        Task ReleaseQuota(CancellationToken token);
        Task ReportJobPausedAsync(JobPausedRequest req);
        Task ReportJobResumedAsync(JobResumedRequest req);

        Task SyncConfig(UserConfigModel config, CancellationToken token = default);
        Task SyncTaskScheduler(CancellationToken token = default);
        Task<ImpersonationTokenModel> AcquireImpersonationToken(AcquireImpersonationTokenRequest req, CancellationToken token = default);
        Task<string> GetCurrentUserToken(CancellationToken token = default);
        Task<HistoryConsoleUser?> GetLastUser(CancellationToken token = default);
        /// <summary>
        /// needRefresh defaults to false. GetNextConsoleTaskScheduler is synchronous, takes a
        /// nullable time and may return null, while RefreshConsoleTaskScheduler is the awaitable
        /// counterpart.
        /// </summary>
        Task<List<GlobalTaskSchedulerModel>?> QueryConsoleTaskScheduler(bool needRefresh = false, CancellationToken token = default);
        GlobalTaskSchedulerModel? GetNextConsoleTaskScheduler(DateTime? time);
        Task RefreshConsoleTaskScheduler(CancellationToken token = default);
        Task ReportLogsQueryResult(Guid requestId, JobLogQueryResultDto queryResult);
        Task<JobTokenModel> AcquireTokenForJob(BaseInternalJob job);
        Task<List<ConsoleMarketModel>> QueryConsoleMarkets(BaseInternalJob job, CancellationToken token = default);
        /// <summary>
        /// This method is void and synchronous, taking a user sid together with the job.
        /// </summary>
        void TriggerJobLogFileUpload(string sid, BaseInternalJob job);
    }
}
