/*
 * Operations a robot implements: starting, stopping, pausing and resuming run instances, pings,
 * disconnects, remote desktop, upgrades, refresh notices, configuration sync and log queries. Each
 * method carries an SdkVersion string, from 1.0 to 1.7, naming the level that added it. The
 * synchronous pause, stop and resume calls pair with ReportPauseResultSync, ReportCancelResultSync
 * and ReportResumeResultSync on IRobotCallback.
 */
using System;
using System.Threading.Tasks;
using Velrirex.Console.ClusterServices.RobotService.DTO.Request;
using RobotServices.Sdk.Interface.DTO.Request;

namespace RobotServices.Sdk.Interface.Interface
{
    public interface IRobot
    {
        [SdkVersion("1.0")]
        Task StartRunInstanceAsync(StartRunInstanceRequestDTO runInstance, System.Threading.CancellationToken token);
        [SdkVersion("1.0")]
        Task StopRunInstanceAsync(StopRunInstanceRequestDTO req, System.Threading.CancellationToken token);
        [SdkVersion("1.0")]
        Task ServerException(int errorCode, string errorMessage, System.Threading.CancellationToken token);
        [SdkVersion("1.0")]
        Task PingAsync(System.Threading.CancellationToken token);
        [SdkVersion("1.0")]
        Task DisconnectAsync(RobotDisconnectRequestDTO req, System.Threading.CancellationToken token);
        /// <summary>
        /// Takes the NAT host and port, both strings, from PrepareRemoteDesktopRequestDTO.
        /// </summary>
        [SdkVersion("1.1")]
        Task PrepareRemoteDesktopAsync(PrepareRemoteDesktopRequestDTO startRemoteDesktopRequest, System.Threading.CancellationToken token);
        [SdkVersion("1.1")]
        Task UpgradeAsync(System.Threading.CancellationToken token);
        [SdkVersion("1.2")]
        Task PrepareRealTimeLogUploadingAsync(System.Guid runInstanceId, System.Threading.CancellationToken token);
        [SdkVersion("1.3")]
        Task PauseRunInstanceAsync(PauseRunInstanceRequestDTO req, System.Threading.CancellationToken token);
        [SdkVersion("1.3")]
        Task ResumeRunInstanceAsync(ResumeRunInstanceRequestDTO req, System.Threading.CancellationToken token);
        /// <summary>
        /// The request's Type selects TaskScheduler or JobStatusChanged as the data to reload.
        /// </summary>
        [SdkVersion("1.3")]
        Task NotifyRobotRefreshAsync(NotifyRobotRefreshRequestDTO req, System.Threading.CancellationToken token);
        /// <summary>
        /// 1.3 equals RobotSdkCapabilities.SyncConfigVersion, and IRobotCallback declares a
        /// SyncConfigurationAsync with the same request type.
        /// </summary>
        [SdkVersion("1.3")]
        Task SyncConfigurationAsync(SyncConfigurationRequestDTO req, System.Threading.CancellationToken token);
        /// <summary>
        /// Tagged 1.5, the same level as IRobotCallback.ReportLogsQueryResultAsync, which takes a
        /// request ID and the last partition and row keys.
        /// </summary>
        [SdkVersion("1.5")]
        Task QueryJobLogsAsync(System.Guid queryId, QueryRunInstanceLogRequestDTO req, System.Threading.CancellationToken token);
        /// <summary>
        /// Synchronous counterpart of PauseRunInstanceAsync, and 1.6 equals
        /// RobotSdkCapabilities.PauseSyncVersion.
        /// </summary>
        [SdkVersion("1.6")]
        Task PauseRunInstanceSync(PauseRunInstanceSyncRequestDTO req, System.Threading.CancellationToken token);
        [SdkVersion("1.6")]
        Task StopRunInstanceSync(StopRunInstanceSyncRequestDTO req, System.Threading.CancellationToken token);
        /// <summary>
        /// 1.7 equals RobotSdkCapabilities.ResumeSyncVersion, one level above the pause and stop
        /// sync calls.
        /// </summary>
        [SdkVersion("1.7")]
        Task ResumeRunInstanceSync(ResumeRunInstanceSyncRequestDTO req, System.Threading.CancellationToken token);
    }
}
