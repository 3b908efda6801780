/*
 * Receives calls from the console server and passes them on to delegates that the hosting code
 * assigns. Each override checks its delegate, converts the incoming DTO into the worker's request
 * type where needed, and awaits the delegate. A missing delegate is handled in two ways: server
 * errors, disconnect, run, stop, remote desktop, upgrade and real-time log preparation throw,
 * while pause, resume, refresh, configuration sync, log queries and the three Sync calls log and
 * return. The delegates therefore need to be set before the server calls in, or the call either
 * throws or is silently dropped.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Velrirex.Console.ClusterServices.RobotClient;
using Velrirex.Console.ClusterServices.RobotService.DTO.Request;
using Velrirex.Robot.Service.Abstractions.Service.Dto;
using Velrirex.Robot.Service.Abstractions.Worker.Console.Dto;
using RobotServices.Sdk.Interface.DTO.Request;
using SharedResources;
using PauseJobRequest = Velrirex.Robot.Service.Abstractions.Worker.Console.Dto.PauseJobRequest;
using ResumeJobRequest = Velrirex.Robot.Service.Abstractions.Worker.Console.Dto.ResumeJobRequest;

namespace Velrirex.Robot.ConsoleAPI.V4;

internal class V4ConsoleRobot : RobotBase
{
    /// <summary>
    /// Each public delegate backs one override below; whether it is null decides if that override
    /// runs, throws or only logs.
    /// </summary>
    public Func<StartRunInstanceRequestDTO, CancellationToken, Task> RunJob;
    public Func<AbortJobRequest, CancellationToken, Task> StopJob;
    public Func<PrepareRemoteDesktopRequestDTO, CancellationToken, Task> PrepareRemoteDesktop;
    public Func<Guid, CancellationToken, Task> PrepareRealTimeLogUploading;
    /// <summary>
    /// Takes the code and message only, because ServerException does not forward its token.
    /// </summary>
    public Func<int, string, Task> ServerExceptionHandler;
    public Func<RobotDisconnectRequestDTO, CancellationToken, Task> DisconnectHandler;
    public Func<CancellationToken, Task> UpgradeHandler;
    public Func<PauseJobRequest, CancellationToken, Task> PauseJob;
    public Func<ResumeJobRequest, CancellationToken, Task> ResumeJob;
    public Func<NotifyRobotRefreshRequestDTO, CancellationToken, Task> NotifyRefreshData;
    public Func<SyncConfigurationRequestDTO, CancellationToken, Task> SyncConfiguration;
    /// <summary>
    /// The Guid argument is the query id received by QueryJobLogsAsync, passed through unchanged.
    /// </summary>
    public Func<Guid, JobLogQueryDto, CancellationToken, Task> QueryJobLogs;
    /// <summary>
    /// The three Sync delegates also take the request's MessageId as their Guid argument.
    /// </summary>
    public Func<PauseJobRequest, Guid, CancellationToken, Task> PauseJobSync;
    public Func<AbortJobRequest, Guid, CancellationToken, Task> CancelJobSync;
    public Func<ResumeJobRequest, Guid, CancellationToken, Task> ResumeJobSync;

    /// <summary>
    /// Shared static logger obtained under the V4Console type rather than this class.
    /// </summary>
    private static readonly VelrirexLogger Log = VelrirexLogger.GetLogger<V4Console>();

    public override async Task ServerException(int errorCode, string errorMessage, CancellationToken token)
    {
        // Throws NotImplementedException when no handler is attached; the token is not handed to
        // the handler.
        if (ServerExceptionHandler == null)
        {
            throw new NotImplementedException();
        }

        await ServerExceptionHandler.Invoke(errorCode, errorMessage);
    }

    public override async Task DisconnectAsync(RobotDisconnectRequestDTO req, CancellationToken token)
    {
        if (DisconnectHandler == null)
        {
            throw new NotImplementedException();
        }

        await DisconnectHandler.Invoke(req, token);
    }

    public override async Task StartRunInstanceAsync(StartRunInstanceRequestDTO req, CancellationToken token)
    {
        if (RunJob == null)
        {
            throw new NotImplementedException();
        }

        await RunJob.Invoke(req, token);
    }

    public override async Task StopRunInstanceAsync(StopRunInstanceRequestDTO req, CancellationToken token)
    {
        if (StopJob == null)
        {
            throw new NotImplementedException();
        }

        // A null RunInstanceId yields a null JobId, which is passed on rather than rejected,
        // unlike StopRunInstanceSync.
        var request = new AbortJobRequest
        {
            IsOnlyStopConsoleJob = req.IsOnlyStopConsoleJob,
            JobId = req.RunInstanceId?.ToString()
        };

        await StopJob.Invoke(request, token);
    }

    public override async Task PrepareRemoteDesktopAsync(PrepareRemoteDesktopRequestDTO remoteDesktopRequestDTO,
        CancellationToken token)
    {
        if (PrepareRemoteDesktop == null)
        {
            // This override, along with the upgrade and real-time log preparation ones, throws a
            // plain Exception with a message instead of NotImplementedException.
            throw new Exception("PrepareRemoteDesktop event is not attached");
        }

        await PrepareRemoteDesktop.Invoke(remoteDesktopRequestDTO, token);
    }

    public override async Task UpgradeAsync(CancellationToken token)
    {
        if (UpgradeHandler == null)
        {
            throw new Exception("UpgradeHandler handler is not attached");
        }

        await UpgradeHandler.Invoke(token);
    }

    public bool VersionCheck(Version version)
    {
        // An unset ApiVersion counts as 1.0: VersionCheck(new Version("1.1")) then returns false
        // and VersionCheck(new Version("1.0")) returns true, while 1.0 compares below 1.0.0
        // because an unset build part ranks lower.
        var currentVersion = ApiVersion ?? new Version("1.0");
        return currentVersion >= version;
    }

    public override async Task PrepareRealTimeLogUploadingAsync(Guid runInstanceId, CancellationToken token)
    {
        if (PrepareRealTimeLogUploading == null)
        {
            throw new Exception("PrepareRealTimeLogUploading event is not attached");
        }

        await PrepareRealTimeLogUploading.Invoke(runInstanceId, token);
    }

    public override async Task PauseRunInstanceAsync(PauseRunInstanceRequestDTO req, CancellationToken token)
    {
        if (PauseJob == null)
        {
            // A missing handler is logged as an error and the task completes normally, so the
            // server's request has no effect.
            Log.Error("PauseJob is not bounded.");
            return;
        }

        // JobId is the run instance id as a string, or null when the request has none.
        var request = new PauseJobRequest
        {
            JobId = req.RunInstanceId?.ToString()
        };

        await PauseJob.Invoke(request, token);
    }

    public override async Task ResumeRunInstanceAsync(ResumeRunInstanceRequestDTO req, CancellationToken token)
    {
        if (ResumeJob == null)
        {
            Log.Error("ResumeJob is not bounded.");
            return;
        }

        var request = new ResumeJobRequest
        {
            JobId = req.RunInstanceId?.ToString()
        };

        await ResumeJob.Invoke(request, token);
    }

    public override async Task NotifyRobotRefreshAsync(NotifyRobotRefreshRequestDTO req, CancellationToken token)
    {
        if (NotifyRefreshData == null)
        {
            Log.Error($"{nameof(NotifyRobotRefreshAsync)} is not bound");
            return;
        }

        await NotifyRefreshData.Invoke(req, token);
    }

    public override async Task SyncConfigurationAsync(SyncConfigurationRequestDTO req, CancellationToken token)
    {
        if (SyncConfiguration == null)
        {
            Log.Error($"{nameof(SyncConfigurationAsync)} is not bound");
            return;
        }

        await SyncConfiguration.Invoke(req, token);
    }

    public override async Task QueryJobLogsAsync(Guid queryId, QueryRunInstanceLogRequestDTO req,
        CancellationToken token)
    {
        if (QueryJobLogs == null)
        {
            Log.Error($"{nameof(QueryJobLogsAsync)} is not bound");
            return;
        }

        // LastRowKey is carried over as Offset; the other fields copy across by name.
        var query = new JobLogQueryDto
        {
            RunInstanceId = req.RunInstanceId, Count = req.Count, LogType = req.LogType, LogLevels = req.LogLevels,
            Offset = req.LastRowKey
        };

        await QueryJobLogs.Invoke(queryId, query, token);
    }

    public override async Task StopRunInstanceSync(StopRunInstanceSyncRequestDTO req, CancellationToken token)
    {
        if (CancelJobSync == null)
        {
            // A missing Sync handler is logged as Fatal rather than Error, and the call returns
            // without acting.
            Log.Fatal($"{nameof(StopRunInstanceSync)} is not bound");
            return;
        }

        // Rejecting a null RunInstanceId here ensures that the Value access below cannot fail.
        if (req.RunInstanceId == null)
        {
            Log.Error($"{nameof(StopRunInstanceSync)} received a null runinstanceId");
            return;
        }

        var request = new AbortJobRequest
        {
            IsOnlyStopConsoleJob = req.IsOnlyStopConsoleJob, JobId = req.RunInstanceId!.Value.ToString()
        };
        // The request's MessageId travels beside the converted request as the delegate's Guid
        // argument.
        await CancelJobSync.Invoke(request, req.MessageId, token);
    }


    public override async Task PauseRunInstanceSync(PauseRunInstanceSyncRequestDTO req, CancellationToken token)
    {
        if (PauseJobSync == null)
        {
            // Same pattern as StopRunInstanceSync: a Fatal log and an early return when the
            // handler is absent.
            Log.Fatal($"{nameof(PauseRunInstanceSync)} is not bound");
            return;
        }

        if (req.RunInstanceId == null)
        {
            Log.Error($"{nameof(PauseRunInstanceSync)} received a null runinstanceId");
            return;
        }

        var request = new PauseJobRequest
        {
            JobId = req.RunInstanceId?.ToString()
        };

        await PauseJobSync.Invoke(request, req.MessageId, token);
    }

    public override async Task ResumeRunInstanceSync(ResumeRunInstanceSyncRequestDTO req, CancellationToken token)
    {
        if (ResumeJobSync == null)
        {
            Log.Fatal($"{nameof(ResumeRunInstanceSync)} is not bound");
            return;
        }

        // A null id is logged and dropped before any request is built.
        if (req.RunInstanceId == null)
        {
            Log.Error($"{nameof(ResumeRunInstanceSync)} received a null runinstanceId");
            return;
        }

        var request = new ResumeJobRequest
        {
            JobId = req.RunInstanceId?.ToString()
        };

        // Passes the request's MessageId as the Guid argument, as the other Sync overrides do.
        await ResumeJobSync.Invoke(request, req.MessageId, token);
    }
}
