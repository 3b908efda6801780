/*
 * Forwards each robot-to-console call over the SignalR hub connection held in _connection. Each
 * method wraps one InvokeAsync in a lambda and hands it to VersionCheckAndCallApi, so the
 * invocation starts only when that helper runs the lambda. Generic InvokeAsync<T> calls wait for
 * the hub's result and deserialize it as T; the non-generic ones wait only for completion. The
 * string literal is the hub method name on the wire, and the (object) values are positional
 * arguments, so both must match the hub's signature. A call with no caller token passes
 * default(CancellationToken), which the caller cannot cancel.
 */
using Velrirex.Console.ClusterServices.ExecutionService;
using Velrirex.Console.ClusterServices.PackageService;
using Velrirex.Console.ClusterServices.RobotService;
using Velrirex.Console.ClusterServices.RobotService.DTO;
using Velrirex.Console.ClusterServices.RobotService.DTO.Request;
using Velrirex.Console.ClusterServices.RobotService.DTO.Response;
using Velrirex.Console.ClusterServices.StorageService;
using Velrirex.Console.Framework.DTO;
using Microsoft.AspNetCore.SignalR.Client;
using RobotServices.Sdk.Interface.DTO.Request;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Velrirex.Console.ClusterServices.RobotClient
{
    /// <summary>
    /// IRobotCallback: each member invokes the hub method of the same name after the version
    /// check. Where the interface method takes a CancellationToken, MockCancellationToken.None goes
    /// to the hub as the last argument and the token cancels the local invoke.
    /// </summary>
    public partial class SignalRBasedRobotClient
    {
        /// <summary>
        /// Unlike the other calls that take a token, only the result goes to the hub here. The
        /// token is the InvokeAsync cancellation token and cancels the wait for the RobotReply.
        /// </summary>
        public Task<RobotReply> ReportCompletionAsync(RunInstanceResult completionResult, CancellationToken token)
        {
            return this.VersionCheckAndCallApi(() => this._connection.InvokeAsync<RobotReply>("ReportCompletionAsync", (object)completionResult, token));
        }

        /// <summary>
        /// Non-generic InvokeAsync waits for the hub to finish the call but returns no value.
        /// </summary>
        public Task ReportLogAsync(RunInstanceLogEntryV2 logEntry)
        {
            return this.VersionCheckAndCallApi(() => this._connection.InvokeAsync("ReportLogAsync", (object)logEntry, default(CancellationToken)));
        }

        /// <summary>
        /// The whole list goes as one hub argument, so a single invocation carries every entry.
        /// </summary>
        public Task BulkReportLogsAsync(IList<RunInstanceLogEntryV2> logs)
        {
            return this.VersionCheckAndCallApi(() => this._connection.InvokeAsync("BulkReportLogsAsync", (object)logs, default(CancellationToken)));
        }

        /// <summary>
        /// The logs arrive already compressed as one string and are sent unchanged.
        /// </summary>
        public Task BulkReportCompressedLogsAsync(string compressedLogs)
        {
            return this.VersionCheckAndCallApi(() => this._connection.InvokeAsync("BulkReportCompressedLogsAsync", (object)compressedLogs, default(CancellationToken)));
        }

        public Task<RobotReply> ReportProgressAsync(RunInstanceProgressResult progressResult)
        {
            return this.VersionCheckAndCallApi(() => this._connection.InvokeAsync<RobotReply>("ReportProgressAsync", (object)progressResult, default(CancellationToken)));
        }

        /// <summary>
        /// The hub's result is deserialized as RobotHeartbeatReply.
        /// </summary>
        public Task<RobotHeartbeatReply> ReportStatusAsync(RobotHeartbeatRequest heartbeatRequest)
        {
            return this.VersionCheckAndCallApi(() => this._connection.InvokeAsync<RobotHeartbeatReply>("ReportStatusAsync", (object)heartbeatRequest, default(CancellationToken)));
        }

        /// <summary>
        /// Three positional hub arguments go in the order fileName, fileSize, runInstanceId, and
        /// the hub's parameters must take them in that order.
        /// </summary>
        public Task<MultiUploadSasUri> GetUploadUriAsync(string fileName, long fileSize, Guid runInstanceId)
        {
            return this.VersionCheckAndCallApi(() => this._connection.InvokeAsync<MultiUploadSasUri>("GetUploadUriAsync", (object)fileName, (object)fileSize, (object)runInstanceId, default(CancellationToken)));
        }

        /// <summary>
        /// Returns the same result type as GetUploadUriAsync, but the inputs travel as one request
        /// DTO instead of three separate arguments.
        /// </summary>
        public Task<MultiUploadSasUri> GetUploadUriAsyncV2(GetUploadUriAsyncV2RequestDTO req)
        {
            return this.VersionCheckAndCallApi(() => this._connection.InvokeAsync<MultiUploadSasUri>("GetUploadUriAsyncV2", (object)req, default(CancellationToken)));
        }

        /// <summary>
        /// Both IDs are Guids, so swapping packageId and versionId still compiles but asks the hub
        /// for the wrong version. The package goes first.
        /// </summary>
        public Task<GetPackageVersionDownloadUrlResponseDTO> GetPackageVersionDownloadUriAsync(Guid packageId, Guid versionId)
        {
            return this.VersionCheckAndCallApi(() => this._connection.InvokeAsync<GetPackageVersionDownloadUrlResponseDTO>("GetPackageVersionDownloadUriAsync", (object)packageId, (object)versionId, default(CancellationToken)));
        }

        /// <summary>
        /// packageId goes first and the paging request second. PageIndex 0 is the first page, and
        /// PageSize is 10 unless the caller sets it.
        /// </summary>
        public Task<PagedListResponseDTO<PackageVersionV2DTO>> GetPackageVersionsAsync(Guid packageId, QueryPackageVersionRequestV2DTO request)
        {
            return this.VersionCheckAndCallApi(() => this._connection.InvokeAsync<PagedListResponseDTO<PackageVersionV2DTO>>("GetPackageVersionsAsync", (object)packageId, (object)request, default(CancellationToken)));
        }

        /// <summary>
        /// Returns one page of packages. Count in the response is the total over all pages, not the
        /// size of List.
        /// </summary>
        public Task<PagedListResponseDTO<PackageV2DTO>> GetPackagesAsync(QueryPackageRequestV2DTO request)
        {
            return this.VersionCheckAndCallApi(() => this._connection.InvokeAsync<PagedListResponseDTO<PackageV2DTO>>("GetPackagesAsync", (object)request, default(CancellationToken)));
        }

        public Task<RobotReply> ReportUserAsync(ReportUserRequestDTO request)
        {
            return this.VersionCheckAndCallApi(() => this._connection.InvokeAsync<RobotReply>("ReportUserAsync", (object)request, default(CancellationToken)));
        }

        /// <summary>
        /// The hub receives req and MockCancellationToken.None as two arguments, while token
        /// cancels the local wait for the registration result.
        /// </summary>
        public Task<RobotRegisterResponseDTO> RobotRegisterAsync(RobotRegisterRequestDTO req, CancellationToken token)
        {
            return this.VersionCheckAndCallApi(() => this._connection.InvokeAsync<RobotRegisterResponseDTO>("RobotRegisterAsync", (object)req, (object)MockCancellationToken.None, token));
        }

        /// <summary>
        /// MockCancellationToken.None is the only hub argument here; the call carries no request
        /// data.
        /// </summary>
        public Task<RobotAcquireLicenseResponseDTO> AcquireLicenseQuotaAsync(CancellationToken token)
        {
            return this.VersionCheckAndCallApi(() => this._connection.InvokeAsync<RobotAcquireLicenseResponseDTO>("AcquireLicenseQuotaAsync", (object)MockCancellationToken.None, token));
        }

        /// <summary>
        /// Sends runInstanceId, VideoFileName and MockCancellationToken.None in that order. If
        /// token is left out, the caller cannot cancel the invocation.
        /// </summary>
        public Task UpdateRunInstanceVideoId(Guid runInstanceId, string VideoFileName, CancellationToken token = default)
        {
            return this.VersionCheckAndCallApi(() => this._connection.InvokeAsync("UpdateRunInstanceVideoId", (object)runInstanceId, (object)VideoFileName, (object)MockCancellationToken.None, token));
        }

        /// <summary>
        /// Follows the same pattern as UpdateRunInstanceVideoId: the DTO, then
        /// MockCancellationToken.None, with an optional local token.
        /// </summary>
        public Task ReportMachineInfoAsync(RobotMachineInfoRequestDTO robotMachineInfoRequest, CancellationToken token = default)
        {
            return this.VersionCheckAndCallApi(() => this._connection.InvokeAsync("ReportMachineInfoAsync", (object)robotMachineInfoRequest, (object)MockCancellationToken.None, token));
        }

        /// <summary>
        /// The hub's result is deserialized as AcquireImpersonationTokenResponseDTO, and token
        /// cancels waiting for it.
        /// </summary>
        public Task<AcquireImpersonationTokenResponseDTO> AcquireImpersonationToken(AcquireImpersonationTokenRequestDTO req, CancellationToken token)
        {
            return this.VersionCheckAndCallApi(() => this._connection.InvokeAsync<AcquireImpersonationTokenResponseDTO>("AcquireImpersonationToken", (object)req, (object)MockCancellationToken.None, token));
        }

        /// <summary>
        /// The pause and resume reports take no token and wait for the hub's RobotReply.
        /// </summary>
        public Task<RobotReply> ReportPausedAsync(RobotPausedRequestDTO req)
        {
            return this.VersionCheckAndCallApi(() => this._connection.InvokeAsync<RobotReply>("ReportPausedAsync", (object)req, default(CancellationToken)));
        }

        public Task<RobotReply> ReportResumedAsync(RobotResumedRequestDTO req)
        {
            return this.VersionCheckAndCallApi(() => this._connection.InvokeAsync<RobotReply>("ReportResumedAsync", (object)req, default(CancellationToken)));
        }

        /// <summary>
        /// The token is optional here, while SyncConfigurationAsync and SyncRobotLocalTaskScheduler
        /// below require the caller to pass one.
        /// </summary>
        public Task ReportDeviceInfoAsync(RobotDeviceInfoRequestDTO deviceInfoRequestDTO, CancellationToken token = default)
        {
            return this.VersionCheckAndCallApi(() => this._connection.InvokeAsync("ReportDeviceInfoAsync", (object)deviceInfoRequestDTO, (object)MockCancellationToken.None, token));
        }

        public Task SyncConfigurationAsync(SyncConfigurationRequestDTO req, CancellationToken token)
        {
            return this.VersionCheckAndCallApi(() => this._connection.InvokeAsync("SyncConfigurationAsync", (object)req, (object)MockCancellationToken.None, token));
        }

        public Task SyncRobotLocalTaskScheduler(SyncRobotLocalTaskSchedulerRequestDTO req, CancellationToken token)
        {
            return this.VersionCheckAndCallApi(() => this._connection.InvokeAsync("SyncRobotLocalTaskScheduler", (object)req, (object)MockCancellationToken.None, token));
        }

        /// <summary>
        /// The hub's result is deserialized as List&lt;RobotTaskSchedulerDTO&gt;; the DTO carries
        /// the query.
        /// </summary>
        public Task<List<RobotTaskSchedulerDTO>> QueryConsoleTaskSchedulers(QueryConsoleTaskSchedulerRequestDTO req, CancellationToken token)
        {
            return this.VersionCheckAndCallApi(() => this._connection.InvokeAsync<List<RobotTaskSchedulerDTO>>("QueryConsoleTaskSchedulers", (object)req, (object)MockCancellationToken.None, token));
        }

        /// <summary>
        /// Unlike progress reports, start reports pass MockCancellationToken.None to the hub and
        /// take a caller token.
        /// </summary>
        public Task<RobotReply> ReportStartAsync(ReportStartRequestDTO req, CancellationToken token)
        {
            return this.VersionCheckAndCallApi(() => this._connection.InvokeAsync<RobotReply>("ReportStartAsync", (object)req, (object)MockCancellationToken.None, token));
        }

        /// <summary>
        /// Sends fileName, then runInstanceId. The result is a single UploadSasUri, not the
        /// MultiUploadSasUri that GetUploadUriAsync returns.
        /// </summary>
        public Task<UploadSasUri> GetRunInstanceLogUploadUrlAsync(string fileName, Guid runInstanceId)
        {
            return this.VersionCheckAndCallApi(() => this._connection.InvokeAsync<UploadSasUri>("GetRunInstanceLogUploadUrlAsync", (object)fileName, (object)runInstanceId, default(CancellationToken)));
        }

        /// <summary>
        /// The bool comes from the hub's result. A failed invocation faults the task instead of
        /// returning false.
        /// </summary>
        public Task<bool> CheckRunInstanceExistAsync(Guid runInstanceId)
        {
            return this.VersionCheckAndCallApi(() => this._connection.InvokeAsync<bool>("CheckRunInstanceExistAsync", (object)runInstanceId, default(CancellationToken)));
        }

        public Task SetRunInstanceLogUploaded(IList<string> uploadedFileNames, Guid runInstanceId)
        {
            return this.VersionCheckAndCallApi(() => this._connection.InvokeAsync("SetRunInstanceLogUploaded", (object)uploadedFileNames, (object)runInstanceId, default(CancellationToken)));
        }

        /// <summary>
        /// Sends four positional arguments. lastPartitionKey and lastRowKey are both strings, so
        /// swapping them still compiles but sends them reversed.
        /// </summary>
        public Task ReportLogsQueryResultAsync(Guid requestId, IList<RunInstanceLogEntryV2> logs, string lastPartitionKey, string lastRowKey)
        {
            return this.VersionCheckAndCallApi(() => this._connection.InvokeAsync("ReportLogsQueryResultAsync", (object)requestId, (object)logs, (object)lastPartitionKey, (object)lastRowKey, default(CancellationToken)));
        }

        /// <summary>
        /// Has the same shape as CheckRunInstanceExistAsync: one Guid goes in, and a bool comes
        /// back from the hub.
        /// </summary>
        public Task<bool> CheckUploadLogsAfterCompleteEnabledAsync(Guid runInstanceId)
        {
            return this.VersionCheckAndCallApi(() => this._connection.InvokeAsync<bool>("CheckUploadLogsAfterCompleteEnabledAsync", (object)runInstanceId, default(CancellationToken)));
        }

        /// <summary>
        /// The cancel, pause and resume result reports share one shape: the DTO, then
        /// MockCancellationToken.None, with an optional caller token.
        /// </summary>
        public Task ReportCancelResultSync(ReportCancelResultSyncRequestDTO result, CancellationToken token = default)
        {
            return this.VersionCheckAndCallApi(() => this._connection.InvokeAsync("ReportCancelResultSync", (object)result, (object)MockCancellationToken.None, token));
        }

        public Task ReportPauseResultSync(ReportPauseResultSyncRequestDTO result, CancellationToken token = default)
        {
            return this.VersionCheckAndCallApi(() => this._connection.InvokeAsync("ReportPauseResultSync", (object)result, (object)MockCancellationToken.None, token));
        }

        public Task ReportResumeResultSync(ReportResumeResultSyncRequestDTO result, CancellationToken token = default)
        {
            return this.VersionCheckAndCallApi(() => this._connection.InvokeAsync("ReportResumeResultSync", (object)result, (object)MockCancellationToken.None, token));
        }
    }
}
