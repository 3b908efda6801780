/*
 * Requests a monitor sends to the service, each addressed by a connection id passed first. Return
 * types fall into three kinds. Void calls (heartbeats, telemetry, user changes, job stop, pause
 * and resume, upgrade) give the caller nothing back. Synchronous calls return a BaseResponse
 * directly, and Task-returning calls complete later and must be awaited for their BaseResponse.
 * Each method has a same-named On...Event in the service callback interface with the same
 * parameters and return type.
 */
using BraleVex.CommonLib;
using BraleVex.DataContract;
using BraleVex.DataContract.Robot;
using Velrirex.DataType.Console;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velrirex.Robot.Platform.IPCMigration.Adapter.Robot
{
    public interface IServiceApis
    {
        #region Get
        void RequestMonitorInfos(string connectionId, GetMonitorInfoRequest req);

        #endregion

        #region Monitor Request
        void AddWindowsUser(string connectionId, UserDto user);

        void DelWindowsUser(string connectionId, string userName);

        /// <summary>
        /// A single string, although the matching callback event labels this argument
        /// executingJobIds.
        /// </summary>
        void ExecutingHeartbeat(string connectionId, string jobId);

        void SaveConfiguration(string connectionId, RobotConfigurationPerUserDto config);


        /// <summary>
        /// Returns its response synchronously, like every local package call here; the console
        /// package and version queries below return Tasks instead.
        /// </summary>
        BaseResponse<List<JobRecordDto>> GetJobRecords(string connectionId, GetJobRecordsRequest req);

        BaseResponse<List<WorkflowPackageDto>> GetLocalPackagesV2(string connectionId, GetLocalPackagesRequest req);

        Task<BaseResponse<List<WorkflowPackageDto>>> GetConsolePackages(string connectionId, GetConsolePackagesRequest req);

        Task<BaseResponse<List<WorkflowPackageVersionDto>>> GetConsolePackageVersions(string connectionId, GetConsolePackageVersionsRequest req);

        /// <summary>
        /// Takes the same GetLocalPackagesRequest as GetLocalPackagesV2 but yields
        /// BaseResponse&lt;int&gt; instead of the package list.
        /// </summary>
        BaseResponse<int> GetLocalPackageCount(string connectionId,GetLocalPackagesRequest req);

        BaseResponse<string> GetLocalPackageMaxVersion(string connectionId, GetLocalPackageMaxVersionRequest req);

        BaseResponse ImportLocalPackage(string connectionId, ImportPackageRequest req);

        BaseResponse DeleteLocalPackageVersion(string connectionId, DeleteLocalPackageVersionRequest req);

        void SendTelemetryLog(string connectionId, TelemetryLogDto log);

        void StopJob(string connectionId, StopJobRequest req);

        void PauseJob(string connectionId, PauseJobRequest req);

        void ResumeJob(string connectionId, ResumeJobRequest req);


        #endregion

        #region Proxy

        BaseResponse ActivateV2(string connectionId, ActivateRequest req);

        BaseResponse BindV2(string connectionId, RobotBindConfigDto dto);

        BaseResponse UnbindV2(string connectionId);

        Task<BaseResponse<MonitorInitDto>> MonitorInitV3(string connectionId, MonitorInitRequest req);

        Task<BaseResponse<RunJobDto>> RunJobV2(string connectionId, RunJobRequest req);

        Task<BaseResponse<JobStatusDto>> GetJobStatus(string connectionId, GetJobStatusRequest req);

        /// <summary>
        /// Like UnbindV2, it takes only the connection id; its result arrives through the Task.
        /// </summary>
        Task<BaseResponse<CheckVersionDto>> CheckVersionV2(string connectionId);

        Task<BaseResponse> SaveTaskScheduler(string connectionId, SaveTaskSchedulerRequest req);

        Task<BaseResponse<List<TaskSchedulerDto>>> QueryTaskScheduler(string connectionId, QueryTaskSchedulerRequest req);

        Task<BaseResponse> DeleteTaskScheduler(string connectionId, DeleteTaskSchedulerRequest req);

        Task<BaseResponse<TaskSchedulerDto>> GetTaskScheduler(string connectionId, GetTaskSchedulerRequest req);

        /// <summary>
        /// No result comes back from this call; the monitor push interfaces declare
        /// SendUpgradeResult separately.
        /// </summary>
        void Upgrade(string connectionId, UpgradeRequestDto req);

        Task<BaseResponse<ProxyShortcutDto>> SaveShortcutAsync(string connectionId, ProxySaveShortcutRequest req);

        Task<BaseResponse<RunJobDto>> ExecuteShortcutAsync(string connectionId, ProxyExecuteShortcutRequest req);

        Task<BaseResponse<ProxyShortcutDto>> GetShortcutAsync(string connectionId, ProxyGetShortcutRequest req);


        Task<BaseResponse> ProxyConsoleLoginAsync(string connectionId, ProxyConsoleLoginRequest req);

        /// <summary>
        /// The only synchronous call among the ProxyConsole calls; login, data query, operation,
        /// logout and user refresh all return Tasks.
        /// </summary>
        BaseResponse ProxyConsoleThirdLogin(string connectionId, ProxyConsoleThirdLoginRequest req);

        Task<BaseResponse<ProxyQueryConsoleDataDto>> ProxyQueryConsoleDataAsync(string connectionId, ProxyQueryConsoleDataRequest req);

        Task<BaseResponse<ProxyConsoleOperationDto>> ProxySendConsoleOperation(string connectionId, ProxyConsoleOperationRequest req);

        Task<BaseResponse> ProxyConsoleLogoutAsync(string connectionId, ProxyConsoleLogoutRequest req);

        Task<BaseResponse> ProxyRefreshConsoleUserInfoAsync(string connectionId, ProxyRefreshConsoleUserInfoRequest req);

        Task<BaseResponse<List<GlobalTaskSchedulerDto>>> ProxyQueryGlobalTaskScheduler(string connectionId, ProxyQueryGlobalTaskSchedulerRequest req);

        Task<BaseResponse<ProxyBatchCancelJobsResult>> ProxyBatchCancelJobs(string connectionId, ProxyBatchCancelJobsRequest req);
        #endregion
    }
}
