/*
 * Calls available to a robot as the counterpart of IRobot. They report completion, progress, logs,
 * status, users, machine and device info, start, pause and resume. They also fetch upload URIs and
 * package data, register the robot, take and release license quota, and sync configuration and
 * task schedulers. Each member carries an ApiVersion string, from 1.0 to 1.8, naming the level
 * that added it. Members returning RobotReply give the caller a reply to read, while plain Task
 * members return no value.
 */
using Velrirex.Console.ClusterServices.ExecutionService;
using Velrirex.Console.ClusterServices.RobotService;
using Velrirex.Console.ClusterServices.RobotService.DTO;
using Velrirex.Console.ClusterServices.RobotService.DTO.Request;
using Velrirex.Console.ClusterServices.RobotService.DTO.Response;
using Velrirex.Console.ClusterServices.PackageService;
using Velrirex.Console.ClusterServices.StorageService;
using Velrirex.Console.Framework.DTO;
using RobotServices.Sdk.Interface.DTO.Request;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RobotServices.Sdk.Interface.Interface
{
    public interface IRobotCallback
    {
        [ApiVersion("1.0")]
        Task<RobotReply> ReportCompletionAsync(RunInstanceResult completionResult);

        [ApiVersion("1.0")]
        Task ReportLogAsync(RunInstanceLogEntryV2 logEntry);

        /// <summary>
        /// Three log paths exist: a single entry, a list of entries, and from 1.3 one compressed
        /// string.
        /// </summary>
        [ApiVersion("1.0")]
        Task BulkReportLogsAsync(IList<RunInstanceLogEntryV2> logs);

        [ApiVersion("1.0")]
        Task<RobotReply> ReportProgressAsync(RunInstanceProgressResult progressResult);

        [ApiVersion("1.0")]
        Task<RobotHeartbeatReply> ReportStatusAsync(RobotHeartbeatRequest heartbeatRequest);

        /// <summary>
        /// Positional form; GetUploadUriAsyncV2 at 1.8 takes the same three values in a DTO and
        /// adds IsNewFile.
        /// </summary>
        [ApiVersion("1.0")]
        Task<MultiUploadSasUri> GetUploadUriAsync(string fileName, long fileSize, Guid runInstanceId);

        [ApiVersion("1.0")]
        Task<GetPackageVersionDownloadUrlResponseDTO> GetPackageVersionDownloadUriAsync(Guid packageId, Guid versionId);

        /// <summary>
        /// Returns a PagedListResponseDTO, where the V1 IRobotCallback returns
        /// QueryPackageVersionResponseDTO.
        /// </summary>
        [ApiVersion("1.0")]
        Task<PagedListResponseDTO<PackageVersionV2DTO>> GetPackageVersionsAsync(Guid packageId, QueryPackageVersionRequestV2DTO request);

        [ApiVersion("1.0")]
        Task<PagedListResponseDTO<PackageV2DTO>> GetPackagesAsync(QueryPackageRequestV2DTO request);

        [ApiVersion("1.0")]
        Task<RobotReply> ReportUserAsync(ReportUserRequestDTO request);

        /// <summary>
        /// Registration and license acquire and release take cancellation tokens, unlike the
        /// earlier 1.0 members above.
        /// </summary>
        [ApiVersion("1.0")]
        Task<RobotRegisterResponseDTO> RobotRegisterAsync(RobotRegisterRequestDTO req, System.Threading.CancellationToken token);

        [ApiVersion("1.0")]
        Task<RobotAcquireLicenseResponseDTO> AcquireLicenseQuotaAsync(System.Threading.CancellationToken token);

        [ApiVersion("1.0")]
        Task ReleaseLicenseQuotaAsync(System.Threading.CancellationToken token);

        [ApiVersion("1.1")]
        Task UpdateRunInstanceVideoId(Guid runInstanceId, string VideoFileName, System.Threading.CancellationToken token);

        [ApiVersion("1.1")]
        Task ReportMachineInfoAsync(RobotMachineInfoRequestDTO robotMachineInfoRequest, System.Threading.CancellationToken token);

        /// <summary>
        /// Check IsSuccess on the result: it is true only when ErrorCode is null.
        /// </summary>
        [ApiVersion("1.2")]
        Task<AcquireImpersonationTokenResponseDTO> AcquireImpersonationToken(AcquireImpersonationTokenRequestDTO req, System.Threading.CancellationToken token);
        [ApiVersion("1.2")]
        Task<RobotReply> ReportPausedAsync(RobotPausedRequestDTO req);
        [ApiVersion("1.2")]
        Task<RobotReply> ReportResumedAsync(RobotResumedRequestDTO req);

        /// <summary>
        /// Takes the logs as a single string instead of a list of entries.
        /// </summary>
        [ApiVersion("1.3")]
        Task BulkReportCompressedLogsAsync(string compressedLogs);
        [ApiVersion("1.3")]
        Task ReportDeviceInfoAsync(RobotDeviceInfoRequestDTO deviceInfoRequestDTO, System.Threading.CancellationToken token);
        /// <summary>
        /// Same name and request type as IRobot.SyncConfigurationAsync, and both are declared at
        /// 1.3.
        /// </summary>
        [ApiVersion("1.3")]
        Task SyncConfigurationAsync(SyncConfigurationRequestDTO req, System.Threading.CancellationToken token);
        [ApiVersion("1.3")]
        Task SyncRobotLocalTaskScheduler(SyncRobotLocalTaskSchedulerRequestDTO req, System.Threading.CancellationToken token);
        /// <summary>
        /// The request's Limit starts at 20 and its MinTime at null unless the caller sets them.
        /// </summary>
        [ApiVersion("1.3")]
        Task<List<RobotTaskSchedulerDTO>> QueryConsoleTaskSchedulers(QueryConsoleTaskSchedulerRequestDTO req, System.Threading.CancellationToken token);

        [ApiVersion("1.3")]
        Task<RobotReply> ReportStartAsync(ReportStartRequestDTO req, System.Threading.CancellationToken token);

        /// <summary>
        /// Returns a single UploadSasUri, unlike the MultiUploadSasUri of GetUploadUriAsync.
        /// </summary>
        [ApiVersion("1.5")]
        Task<UploadSasUri> GetRunInstanceLogUploadUrlAsync(string fileName, Guid runInstanceId);

        [ApiVersion("1.5")]
        Task<bool> CheckRunInstanceExistAsync(Guid runInstanceId);

        [ApiVersion("1.5")]
        Task SetRunInstanceLogUploaded(IList<string> uploadedFileNames, Guid runInstanceId);

        /// <summary>
        /// requestId is a Guid, the same type as the queryId passed to IRobot.QueryJobLogsAsync,
        /// and both are at 1.5.
        /// </summary>
        [ApiVersion("1.5")]
        Task ReportLogsQueryResultAsync(Guid requestId, IList<RunInstanceLogEntryV2> logs, string lastPartitionKey, string lastRowKey);

        /// <summary>
        /// StartRunInstanceRequestDTO also carries an UploadFileLogWhenFinish flag for each run
        /// instance.
        /// </summary>
        [ApiVersion("1.5")]
        Task<bool> CheckUploadLogsAfterCompleteEnabledAsync(Guid runInstanceId);
        /// <summary>
        /// The token defaults to CancellationToken.None, so callers may omit it; the pause and
        /// resume result reports below share this shape.
        /// </summary>
        [ApiVersion("1.6")]
        Task ReportCancelResultSync(ReportCancelResultSyncRequestDTO result, System.Threading.CancellationToken token = default);
        [ApiVersion("1.6")]
        Task ReportPauseResultSync(ReportPauseResultSyncRequestDTO result, System.Threading.CancellationToken token = default);
        [ApiVersion("1.7")]
        Task ReportResumeResultSync(ReportResumeResultSyncRequestDTO result, System.Threading.CancellationToken token = default);
        /// <summary>
        /// Bundles fileName, fileSize and runInstanceId into GetUploadUriAsyncV2RequestDTO and adds
        /// IsNewFile, which defaults to true.
        /// </summary>
        [ApiVersion("1.8")]
        Task<MultiUploadSasUri> GetUploadUriAsyncV2(GetUploadUriAsyncV2RequestDTO req);
    }
}
