// Plain stand-in for the management console (a server that commands robots; it is not rebuilt): the
// robot hub. Each method is named and takes its arguments as the robot's SDK sends them; those
// called with a cancellation token get one more, empty, argument.
using System.Text.Json;
using Microsoft.AspNetCore.SignalR;
using Velrirex.Console.ClusterServices.PackageService;
using Velrirex.Console.ClusterServices.RobotService.DTO;
using Velrirex.Console.ClusterServices.RobotService.DTO.Response;
using Velrirex.Console.ClusterServices.RobotService.Enums;
using Velrirex.Console.ClusterServices.StorageService;
using Velrirex.Console.Framework.DTO;

namespace Velrirex.Console.Stub
{
    public class RobotHub(ConsoleStub stub) : Hub
    {
        private Guid RobotId => (Guid)Context.Items["robot"];

        /// <summary>Only a robot with a token from the token endpoint connects.</summary>
        public override Task OnConnectedAsync()
        {
            var request = Context.GetHttpContext()!.Request;
            var token = request.Query.TryGetValue("access_token", out var query) ? query.ToString() : request.Headers.Authorization.ToString().Replace("Bearer ", "");
            if (stub.TokenOwner(token) is not { } robotId)
            {
                Context.Abort();
                return Task.CompletedTask;
            }
            Context.Items["robot"] = robotId;
            stub.HubConnected(robotId, Context.ConnectionId);
            return Task.CompletedTask;
        }

        public override Task OnDisconnectedAsync(Exception exception)
        {
            if (Context.Items.TryGetValue("robot", out var robotId))
            {
                stub.HubDisconnected((Guid)robotId, Context.ConnectionId);
            }
            return Task.CompletedTask;
        }

        private RobotReply Reply(string method, params object[] args)
        {
            stub.Record(RobotId, method, args);
            return new RobotReply();
        }

        /// <summary>The console grants no licence, so the robot gets no SKU.</summary>
        public RobotRegisterResponseDTO RobotRegisterAsync(JsonElement req, JsonElement _)
        {
            stub.Record(RobotId, nameof(RobotRegisterAsync), req);
            return new RobotRegisterResponseDTO { Name = stub.GetRobot(RobotId).Name, ApiVersion = ConsoleStub.ApiVersion, CompanyId = stub.CompanyId, DepartmentId = stub.DepartmentId };
        }

        /// <summary>
        /// A robot without a licence has an empty SKU. A robot whose config differs from the one
        /// it last synced (or that has synced none) is asked to sync it again.
        /// </summary>
        public RobotHeartbeatReply ReportStatusAsync(JsonElement req)
        {
            stub.Record(RobotId, nameof(ReportStatusAsync), req);
            var config = stub.Calls.LastOrDefault(p => p.RobotId == RobotId && p.Method == nameof(SyncConfigurationAsync))?.Args[0];
            var held = req.TryGetProperty("configInfo", out var info) && info.ValueKind == JsonValueKind.Object ? info : default;
            return new RobotHeartbeatReply
            {
                RobotName = stub.GetRobot(RobotId).Name,
                CompanyId = stub.CompanyId,
                DepartmentId = stub.DepartmentId,
                ReportIntervalSeconds = stub.ReportIntervalSeconds,
                ServerSku = string.Empty,
                ConsoleManagement = RobotManagedStatus.Managed,
                ApiVersion = ConsoleStub.ApiVersion,
                ConsolePackagesRefreshKey = stub.PackagesKey(),
                NeedResyncConfig = held.ValueKind == JsonValueKind.Object && (config == null
                    || config.Value.GetProperty("configId").GetString() != held.GetProperty("configId").GetString()
                    || config.Value.GetProperty("lastModifiedAtUTC").GetDateTimeOffset() != held.GetProperty("lastUpdatedTimeUTC").GetDateTimeOffset())
            };
        }

        public void ReportMachineInfoAsync(JsonElement req, JsonElement _) => Reply(nameof(ReportMachineInfoAsync), req);
        public void ReportDeviceInfoAsync(JsonElement req, JsonElement _) => Reply(nameof(ReportDeviceInfoAsync), req);
        public RobotReply ReportUserAsync(JsonElement req) => Reply(nameof(ReportUserAsync), req);

        /// <summary>No floating licence is left.</summary>
        public RobotAcquireLicenseResponseDTO AcquireLicenseQuotaAsync(JsonElement _)
        {
            stub.Record(RobotId, nameof(AcquireLicenseQuotaAsync));
            return new RobotAcquireLicenseResponseDTO { ErrorCode = (int)RobotHubExceptionCode.NoLicenseAvailable };
        }

        public void ReleaseLicenseQuotaAsync(JsonElement _) => Reply(nameof(ReleaseLicenseQuotaAsync));

        /// <summary>A token for an hour to act as the user who started the run.</summary>
        public object AcquireImpersonationToken(JsonElement req, JsonElement _)
        {
            stub.Record(RobotId, nameof(AcquireImpersonationToken), req);
            return new { ImpersonationToken = Convert.ToBase64String(System.Security.Cryptography.RandomNumberGenerator.GetBytes(32)), ExpiresIn = 3600, ExpireTime = DateTimeOffset.UtcNow.AddHours(1) };
        }

        #region packages
        public PagedListResponseDTO<PackageV2DTO> GetPackagesAsync(QueryPackageRequestV2DTO req)
        {
            stub.Record(RobotId, nameof(GetPackagesAsync), req);
            var packages = stub.GetPackages().GroupBy(p => p.PackageId).Select(p => new PackageV2DTO { Id = p.Key, Name = p.First().Name }).ToList();
            return new PagedListResponseDTO<PackageV2DTO> { Count = packages.Count, List = packages.Skip(req.PageIndex * req.PageSize).Take(req.PageSize).ToList() };
        }

        public PagedListResponseDTO<PackageVersionV2DTO> GetPackageVersionsAsync(Guid packageId, QueryPackageVersionRequestV2DTO req)
        {
            stub.Record(RobotId, nameof(GetPackageVersionsAsync), packageId, req);
            var versions = stub.GetPackages().Where(p => p.PackageId == packageId).Select(p => new PackageVersionV2DTO { Id = p.VersionId, Version = p.Version }).ToList();
            return new PagedListResponseDTO<PackageVersionV2DTO> { Count = versions.Count, List = versions.Skip(req.PageIndex * req.PageSize).Take(req.PageSize).ToList() };
        }

        /// <summary>The download served by the stand-in itself, with the file's hash.</summary>
        public GetPackageVersionDownloadUrlResponseDTO GetPackageVersionDownloadUriAsync(Guid packageId, Guid versionId)
        {
            stub.Record(RobotId, nameof(GetPackageVersionDownloadUriAsync), packageId, versionId);
            var file = stub.GetPackages().FirstOrDefault(p => p.PackageId == packageId && p.VersionId == versionId);
            return file == null ? null : new GetPackageVersionDownloadUrlResponseDTO { Uri = $"{stub.Url}/packages/{versionId}", HashValue = ConsoleStub.Hash(file.Path) };
        }
        #endregion

        #region uploads: one PUT of the whole file to the stand-in
        private MultiUploadSasUri UploadUri(string method, string fileName, Guid runInstanceId, object req)
        {
            stub.Record(RobotId, method, req);
            return new MultiUploadSasUri { Uris = { new MultiUploadSasUriItem { Type = MultiUploadSasUriItemType.SingleFile, Verb = "PUT", Uri = $"{stub.Url}/files/{runInstanceId}/{fileName}", Headers = new() } } };
        }

        public MultiUploadSasUri GetUploadUriAsync(string fileName, long fileSize, Guid runInstanceId) => UploadUri(nameof(GetUploadUriAsync), fileName, runInstanceId, new { fileName, fileSize, runInstanceId });

        public MultiUploadSasUri GetUploadUriAsyncV2(JsonElement req) => UploadUri(nameof(GetUploadUriAsyncV2), req.GetProperty("fileName").GetString(), req.GetProperty("runInstanceId").GetGuid(), req);

        public UploadSasUri GetRunInstanceLogUploadUrlAsync(string fileName, Guid runInstanceId)
        {
            stub.Record(RobotId, nameof(GetRunInstanceLogUploadUrlAsync), fileName, runInstanceId);
            return new UploadSasUri($"{stub.Url}/files/{runInstanceId}/logs/{fileName}");
        }

        public void SetRunInstanceLogUploaded(JsonElement fileNames, Guid runInstanceId) => Reply(nameof(SetRunInstanceLogUploaded), fileNames, runInstanceId);

        /// <summary>This console does not ask for log files after a run.</summary>
        public bool CheckUploadLogsAfterCompleteEnabledAsync(Guid runInstanceId)
        {
            stub.Record(RobotId, nameof(CheckUploadLogsAfterCompleteEnabledAsync), runInstanceId);
            return false;
        }
        #endregion

        #region task schedulers and config: the console keeps what the robot syncs and has no task schedulers of its own
        public List<RobotTaskSchedulerDTO> QueryConsoleTaskSchedulers(JsonElement req, JsonElement _)
        {
            stub.Record(RobotId, nameof(QueryConsoleTaskSchedulers), req);
            return new List<RobotTaskSchedulerDTO>();
        }

        public void SyncRobotLocalTaskScheduler(JsonElement req, JsonElement _) => Reply(nameof(SyncRobotLocalTaskScheduler), req);
        public void SyncConfigurationAsync(JsonElement req, JsonElement _) => Reply(nameof(SyncConfigurationAsync), req);
        #endregion

        #region run reports
        public RobotReply ReportStartAsync(JsonElement req, JsonElement _) => Reply(nameof(ReportStartAsync), req);
        public RobotReply ReportCompletionAsync(JsonElement result) => Reply(nameof(ReportCompletionAsync), result);
        public RobotReply ReportProgressAsync(JsonElement result) => Reply(nameof(ReportProgressAsync), result);
        public void ReportLogAsync(JsonElement log) => Reply(nameof(ReportLogAsync), log);
        public void BulkReportLogsAsync(JsonElement logs) => Reply(nameof(BulkReportLogsAsync), logs);
        public void BulkReportCompressedLogsAsync(string logs) => Reply(nameof(BulkReportCompressedLogsAsync), logs);
        public void ReportLogsQueryResultAsync(Guid requestId, JsonElement logs, string lastPartitionKey, string lastRowKey) => Reply(nameof(ReportLogsQueryResultAsync), requestId, logs, lastPartitionKey, lastRowKey);
        public void UpdateRunInstanceVideoId(Guid runInstanceId, string videoFileName, JsonElement _) => Reply(nameof(UpdateRunInstanceVideoId), runInstanceId, videoFileName);
        public RobotReply ReportPausedAsync(JsonElement req) => Reply(nameof(ReportPausedAsync), req);
        public RobotReply ReportResumedAsync(JsonElement req) => Reply(nameof(ReportResumedAsync), req);
        public void ReportCancelResultSync(JsonElement result, JsonElement _) => Reply(nameof(ReportCancelResultSync), result);
        public void ReportPauseResultSync(JsonElement result, JsonElement _) => Reply(nameof(ReportPauseResultSync), result);
        public void ReportResumeResultSync(JsonElement result, JsonElement _) => Reply(nameof(ReportResumeResultSync), result);

        /// <summary>A run instance exists once the robot has reported its start.</summary>
        public bool CheckRunInstanceExistAsync(Guid runInstanceId)
        {
            stub.Record(RobotId, nameof(CheckRunInstanceExistAsync), runInstanceId);
            return stub.Calls.Any(p => p.RobotId == RobotId && p.Method == nameof(ReportStartAsync) && p.Args[0].GetProperty("id").GetGuid() == runInstanceId);
        }
        #endregion
    }
}
