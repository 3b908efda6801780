/*
 * Service-side events, one per monitor request, with the connection id first so handlers can tell
 * which monitor asked. Action events deliver notices and return nothing. Func events must produce
 * the reply, either a BaseResponse directly or a Task of one that the raising side awaits. Both
 * the server connection adapter and the service proxy inherit this set, so handlers may be
 * attached on either.
 */
using BraleVex.CommonLib;
using BraleVex.DataContract;
using BraleVex.DataContract.Robot;
using Velrirex.DataType.Console;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velrirex.Robot.Platform.IPCMigration.Adapter.Robot
{
    public interface IServiceCallback
    {

        #region PushService
        event Action<string/*connectedId*/, GetMonitorInfoRequest> OnRequestMonitorInfosEvent;

        /// <summary>
        /// Obsolete, so subscribing compiles with a warning; unlike OnCheckVersionV2Event it is an
        /// Action and returns no version result.
        /// </summary>
        [System.Obsolete]
        event Action<string/*connectedId*/> OnCheckVersionEvent;

        event Action<string /*connectedId*/, UserDto> OnAddWindowsUserEvent;

        event Action<string /*connectedId*/, string> OnDelWindowsUserEvent;

        event Action<string /*connectedId*/, string /*executingJobIds*/> OnExecutingHeartbeatEvent;

        event Action<string /*connectedId*/, RobotConfigurationPerUserDto> OnSaveConfigurationEvent;

        /// <summary>
        /// Invoking a multicast Func returns only the last attached handler's value and drops the
        /// others, so for this and every other Func event here a single handler should supply the
        /// reply. With no handler attached the delegate is null, and invoking it without a check
        /// throws.
        /// </summary>
        event Func<string, GetJobRecordsRequest, BaseResponse<List<JobRecordDto>>> OnGetJobRecordsEvent;

        event Func<string, GetLocalPackagesRequest, BaseResponse<List<WorkflowPackageDto>>> OnGetLocalPackagesV2Event;

        event Func<string /*connectioId*/, GetLocalPackagesRequest, BaseResponse<int>> OnGetLocalPackageCountEvent;

        /// <summary>
        /// The handler returns a Task rather than a finished response, so the raising side can
        /// await its work. An exception thrown before the Task is returned surfaces at the invoke;
        /// one thrown inside an async handler surfaces when the Task is awaited.
        /// </summary>
        event Func<string, GetConsolePackagesRequest, Task<BaseResponse<List<WorkflowPackageDto>>>> OnGetConsolePackagesEvent;

        event Func<string, GetConsolePackageVersionsRequest, Task<BaseResponse<List<WorkflowPackageVersionDto>>>> OnGetConsolePackageVersionsEvent;

        event Func<string, GetLocalPackageMaxVersionRequest, BaseResponse<string>> OnGetLocalPackageMaxVersionEvent;

        event Func<string, ImportPackageRequest, BaseResponse> OnImportLocalPackageEvent;

        event Func<string, DeleteLocalPackageVersionRequest, BaseResponse> OnDeleteLocalPackageVersionEvent;

        event Action<string, TelemetryLogDto> OnSendTelemetryLogEvent;

        event Action<string, StopJobRequest> OnStopJobEvent;

        event Action<string, PauseJobRequest> OnPauseJobEvent;

        event Action<string, ResumeJobRequest> OnResumeJobEvent;
        #endregion

        #region Proxy
        /// <summary>
        /// Proxy events start here; each takes the connection id first and, apart from
        /// OnUpgradeEvent, returns a response.
        /// </summary>
        event Func<string/*connectionId*/, ActivateRequest, BaseResponse> OnActivateV2Event;

        event Func<string/*connectionId*/, RobotBindConfigDto, BaseResponse> OnBindV2Event;

        event Func<string, BaseResponse> OnUnbindV2Event;

        event Func<string, MonitorInitRequest, Task<BaseResponse<MonitorInitDto>>> OnMonitorInitV3Event;

        event Func<string/*connectionId*/, RunJobRequest, Task<BaseResponse<RunJobDto>>> OnRunJobV2Event;

        event Func<string, GetJobStatusRequest, Task<BaseResponse<JobStatusDto>>> OnGetJobStatusEvent;

        event Func<string/*connectionId*/, Task<BaseResponse<CheckVersionDto>>> OnCheckVersionV2Event;

        event Func<string/*connectionId*/, SaveTaskSchedulerRequest, Task<BaseResponse>> OnSaveTaskSchedulerEvent;

        event Func<string/*connectionId*/, QueryTaskSchedulerRequest, Task<BaseResponse<List<TaskSchedulerDto>>>> OnQueryTaskSchedulerEvent;

        event Func<string/*connectionId*/, DeleteTaskSchedulerRequest, Task<BaseResponse>> OnDeleteTaskSchedulerEvent;

        event Func<string/*connectionId*/, GetTaskSchedulerRequest, Task<BaseResponse<TaskSchedulerDto>>> OnGetTaskSchedulerEvent;

        /// <summary>
        /// The only Action in the proxy region, mirroring the void Upgrade request, so a handler
        /// cannot return an upgrade outcome to the requester through this event.
        /// </summary>
        event Action<string /*connectedId*/, UpgradeRequestDto> OnUpgradeEvent;

        event Func<string/*connectionId*/, ProxySaveShortcutRequest, Task<BaseResponse<ProxyShortcutDto>>> OnSaveShortcutAsyncEvent;

        event Func<string/*connectionId*/, ProxyExecuteShortcutRequest, Task<BaseResponse<RunJobDto>>> OnExecuteShortcutAsyncEvent;

        event Func<string/*connectionId*/, ProxyGetShortcutRequest, Task<BaseResponse<ProxyShortcutDto>>> OnGetShortcutAsyncEvent;





        event Func<string/*connectionId*/, ProxyConsoleLoginRequest, Task<BaseResponse>> OnProxyConsoleLoginAsyncEvent;

        event Func<string/*connectionId*/, ProxyConsoleThirdLoginRequest, BaseResponse> OnProxyConsoleThirdLoginEvent;

        event Func<string/*connectionId*/, ProxyQueryConsoleDataRequest, Task<BaseResponse<ProxyQueryConsoleDataDto>>> OnProxyQueryConsoleDataAsyncEvent;

        event Func<string/*connectionId*/, ProxyConsoleOperationRequest, Task<BaseResponse<ProxyConsoleOperationDto>>> OnProxySendConsoleOperationEvent;

        event Func<string/*connectionId*/, ProxyConsoleLogoutRequest, Task<BaseResponse>> OnProxyConsoleLogoutAsyncEvent;

        event Func<string/*connectionId*/, ProxyRefreshConsoleUserInfoRequest, Task<BaseResponse>> OnProxyRefreshConsoleUserInfoAsyncEvent;

        event Func<string, ProxyQueryGlobalTaskSchedulerRequest, Task<BaseResponse<List<GlobalTaskSchedulerDto>>>> OnProxyQueryGlobalTaskSchedulerEvent;

        event Func<string/*connectionId*/, ProxyBatchCancelJobsRequest, Task<BaseResponse<ProxyBatchCancelJobsResult>>> OnProxyBatchCancelJobsEvent;
        #endregion
    }
}
