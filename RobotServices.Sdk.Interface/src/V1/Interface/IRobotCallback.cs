/*
 * V1 robot callback contract with no version tags, built on V1 entity types. Here the log calls
 * return RobotReply, whereas the non-V1 IRobotCallback returns plain Task for them. Its package
 * queries return non-paged response DTOs.
 */
using Velrirex.Console.ClusterServices.ExecutionService.Abstractions.V1.Entity;
using Velrirex.Console.ClusterServices.RobotService;
using Velrirex.Console.ClusterServices.RobotService.V1.Entity;
using Velrirex.Console.ClusterServices.RobotService.V1.DTO.Request;
using Velrirex.Console.ClusterServices.PackageService;
using Velrirex.Console.ClusterServices.StorageService;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RobotServices.Sdk.Interface.V1.Interface
{
    public interface IRobotCallback
    {
        Task<RobotReply> ReportCompletionAsync(RunInstanceResult completionResult);

        Task<RobotReply> ReportLogAsync(RunInstanceLogEntry logEntry);

        Task<RobotReply> BulkReportLogsAsync(IList<RunInstanceLogEntry> logs);

        Task<RobotReply> ReportProgressAsync(RunInstanceProgressResult progressResult);

        Task<RobotHeartbeatReply> ReportStatusAsync(RobotHeartbeatRequest heartbeatRequest);

        /// <summary>
        /// Single-URI upload by file name; GetUploadUriAsync also takes fileSize and returns a
        /// MultiUploadSasUri.
        /// </summary>
        Task<UploadSasUri> GetFileUploadUriAsync(string fileName, Guid runInstanceId);

        Task<MultiUploadSasUri> GetUploadUriAsync(string fileName, long fileSize, Guid runInstanceId);

        Task<GetPackageVersionDownloadUrlResponseDTO> GetPackageVersionDownloadUriAsync(Guid packageId, Guid versionId);

        /// <summary>
        /// Each package lookup comes in two forms: one prefixed with Get and taking no resource
        /// group, and one without the prefix that takes resourceGroupId.
        /// </summary>
        Task<GetPackageVersionDownloadUrlResponseDTO> PackageVersionDownloadUriAsync(Guid packageId, Guid versionId, Guid resourceGroupId);

        /// <summary>
        /// Returns QueryPackageVersionResponseDTO, not the paged list used by the non-V1
        /// IRobotCallback.
        /// </summary>
        Task<QueryPackageVersionResponseDTO> GetPackageVersionsAsync(Guid packageId, QueryPackageVersionRequestDTO request);

        Task<QueryPackageVersionResponseDTO> PackageVersionsAsync(Guid packageId, QueryPackageVersionRequestDTO request, Guid resourceGroupId);

        Task<QueryPackageResponseDTO> GetPackagesAsync(QueryPackageRequestDTO request);

        Task<QueryPackageResponseDTO> PackagesAsync(QueryPackageRequestDTO request, Guid resourceGroupId); 

        Task<RobotReply> ReportUserAsync(ReportUserRequestDTO request);
    }
}
