/*
 * Defines the session-based contract that clients call on the service, with IWcfNetTcpCallback as
 * the channel the service uses to reach each client back. Clients subscribe and unsubscribe,
 * report logs, workflow state, results, screenshots and heartbeats, and make package, job,
 * scheduling, activation, upgrade and console-proxy requests. Most operations take a connection
 * identifier as their first argument to name the caller. One-way operations give the caller no
 * result and no fault. The rest block the caller, or return a Task, until the service replies with
 * a value or a BaseResponse.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BraleVex.DataContract;
using BraleVex.DataContract.Robot;
using CoreWCF;
using Velrirex.DataType.Console;

namespace Velrirex.Robot.Platform.IPCMigration.Communication.WcfNetTcp;

/// <summary>
/// SessionMode.Required only accepts bindings that keep a session, which a duplex callback contract
/// needs anyway, so the endpoint must use a session-capable binding; each callback channel belongs
/// to the session its calls arrive on.
/// </summary>
[ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IWcfNetTcpCallback))]
[System.ServiceModel.ServiceContract(SessionMode = System.ServiceModel.SessionMode.Required, CallbackContract = typeof(IWcfNetTcpCallback))]
public interface IWcfNetTcpService
{
    /// <summary>
    /// Request-reply rather than one-way: the caller waits until the service has finished handling
    /// the subscription and receives any fault it raises, so the client knows the call completed
    /// before it goes on.
    /// </summary>
    [OperationContract]
    [System.ServiceModel.OperationContract]
    void Subscribe(string subscribeId);

    /// <summary>
    /// One-way, so a client can send it while closing without waiting; it gets no signal if the
    /// service fails to handle it.
    /// </summary>
    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void Unsubscribe(string subscribeId);

    /// <summary>
    /// Unlike Report and SendScreenshot this is request-reply, so every log send blocks the caller
    /// until the service returns, and a slow handler slows the sender's logging.
    /// </summary>
    [OperationContract]
    [System.ServiceModel.OperationContract]
    void SendLogMessage(string connectedId, LogObject log);

    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void Report(string connectedId, ReportObject reportObject);

    /// <summary>
    /// The level travels as a plain integer and has no connection id, so the contract enforces no
    /// range and applies the value to whichever session sent it.
    /// </summary>
    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void SetLogLevel(int levelNumber);

    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void SendWorkflowState(ExecutorData data);

    /// <summary>
    /// Two-way with a string result, so a missing reply or a timeout reaches the caller as an
    /// exception, which lets this call serve as a liveness check on the channel.
    /// </summary>
    [OperationContract]
    [System.ServiceModel.OperationContract]
    string SendHeartbeat();

    /// <summary>
    /// Carries no connection id, so the service can tell the caller only by the session the message
    /// arrives on.
    /// </summary>
    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void RequestEnd();

    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void ClientConnectSucceed(string connectedId);

    /// <summary>
    /// Request-reply: the caller blocks until the service returns a ConsoleResult for the request.
    /// </summary>
    [OperationContract]
    [System.ServiceModel.OperationContract]
    ConsoleResult RequestConsoleAgent(string connectedId, ConsoleRequest request);

    /// <summary>
    /// Only a file name crosses the channel, not the image content, so the receiving side has to
    /// reach that file by itself.
    /// </summary>
    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void SendScreenshot(string connectedId, string fileName);

    /// <summary>
    /// Request-reply even though it returns nothing, so the caller waits until the service has
    /// handled the result and sees any fault it raises.
    /// </summary>
    [OperationContract]
    [System.ServiceModel.OperationContract]
    void SendWorkflowResult(string connectionId, WorkflowResultDto dto);
    
    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void RequestMonitorInfos(string connectionId, GetMonitorInfoRequest req);

    /// <summary>
    /// One-way, so no version answer comes back from this call; CheckVersionV2 further down is the
    /// form that returns a CheckVersionDto.
    /// </summary>
    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void CheckVersion(string connectionId);

    /// <summary>
    /// 增加指定windows用户
    /// </summary>
    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void AddWindowsUser(string connectionId, UserDto user);

    /// <summary>
    /// 删除指定windows用户
    /// </summary>
    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void DelWindowsUser(string connectionId, string userName);

    /// <summary>
    /// One-way and without a result, so unlike SendHeartbeat it gives the caller no answer and is
    /// sent per job id instead of per channel.
    /// </summary>
    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void ExecutingHeartbeat(string connectionId, string jobId);

    /// <summary>
    /// One-way, so the caller is not told whether saving the per-user configuration succeeded.
    /// </summary>
    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void SaveConfiguration(string connectionId, RobotConfigurationPerUserDto config);

    /// <summary>
    /// 获取执行记录列表
    /// </summary>
    [OperationContract(IsOneWay = false)]
    [System.ServiceModel.OperationContract(IsOneWay = false)]
    BaseResponse<List<JobRecordDto>> GetJobRecords(string connectionId, GetJobRecordsRequest req);

    /// <summary>
    /// 获取扩展包列表
    /// </summary>
    [OperationContract(IsOneWay = false)]
    [System.ServiceModel.OperationContract(IsOneWay = false)]
    BaseResponse<List<WorkflowPackageDto>> GetLocalPackagesV2(string connectionId, GetLocalPackagesRequest req);

    #region Api中转给机器人的方法

    /// <summary>
    /// APi中转，获取控制台扩展包数据
    /// 仅限具体业务中使用
    /// </summary>
    [OperationContract]
    [System.ServiceModel.OperationContract]
    Task<BaseResponse<List<WorkflowPackageDto>>> GetConsolePackages(string connectionId, GetConsolePackagesRequest req);

    /// <summary>
    /// 通过tcp中转获取控制台的版本
    /// </summary>
    [OperationContract]
    [System.ServiceModel.OperationContract]
    Task<BaseResponse<List<WorkflowPackageVersionDto>>> GetConsolePackageVersions(string connectionId, GetConsolePackageVersionsRequest req);

    /// <summary>
    /// 获取本地扩展包数量
    /// </summary>
    [OperationContract]
    [System.ServiceModel.OperationContract]
    BaseResponse<int> GetLocalPackageCount(string connectionId, GetLocalPackagesRequest req);

    /// <summary>
    /// 获取本地扩展包的最大版本
    /// </summary>
    [OperationContract]
    [System.ServiceModel.OperationContract]
    BaseResponse<string> GetLocalPackageMaxVersion(string connectionId, GetLocalPackageMaxVersionRequest req);

    /// <summary>
    /// 导入本地扩展包
    /// </summary>
    [OperationContract]
    [System.ServiceModel.OperationContract]
    BaseResponse ImportLocalPackage(string connectionId, ImportPackageRequest req);

    /// <summary>
    /// 删除本地扩展包
    /// </summary>
    [OperationContract]
    [System.ServiceModel.OperationContract]
    BaseResponse DeleteLocalPackageVersion(string connectionId, DeleteLocalPackageVersionRequest req);

    /// <summary>
    /// 发送机器人遥测日志
    /// </summary>
    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void SendTelemetryLog(string connectionId, TelemetryLogDto log);

    /// <summary>
    /// 停止任务
    /// </summary>
    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void StopJob(string connectionId, StopJobRequest req);

    /// <summary>
    /// 暂停任务
    /// </summary>
    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void PauseJob(string connectionId, PauseJobRequest req);

    /// <summary>
    /// 继续任务
    /// </summary>
    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void ResumeJob(string connectionId, ResumeJobRequest req);

    /// <summary>
    /// 更新步骤执行状态
    /// </summary>
    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void UpdateStepResult(string connectedId, StepResultDto stepResultDto);

    /// <summary>
    /// 激活接口
    /// </summary>
    [OperationContract]
    [System.ServiceModel.OperationContract]
    BaseResponse ActivateV2(string connectionId, ActivateRequest req);

    /// <summary>
    /// 绑定机器人到用户
    /// </summary>
    [OperationContract]
    [System.ServiceModel.OperationContract]
    BaseResponse BindV2(string connectionId, RobotBindConfigDto dto);

    /// <summary>
    /// 解绑机器人
    /// </summary>
    [OperationContract]
    [System.ServiceModel.OperationContract]
    BaseResponse UnbindV2(string connectionId);

    /// <summary>
    /// Task-returning operations follow WCF's task-based async pattern: on the wire they are
    /// ordinary request-reply calls, and the Task completes when the reply or a fault arrives.
    /// </summary>
    [OperationContract]
    [System.ServiceModel.OperationContract]
    Task<BaseResponse<MonitorInitDto>> MonitorInitV3(string connectionId, MonitorInitRequest req);

    /// <summary>
    /// The reply is wrapped in BaseResponse, so callers should check the response for failure as
    /// well as read the RunJobDto.
    /// </summary>
    [OperationContract]
    [System.ServiceModel.OperationContract]
    Task<BaseResponse<RunJobDto>> RunJobV2(string connectionId, RunJobRequest req);

    [OperationContract]
    [System.ServiceModel.OperationContract]
    Task<BaseResponse<JobStatusDto>> GetJobStatus(string connectionId, GetJobStatusRequest req);

    /// <summary>
    /// 检查更新
    /// </summary>
    [OperationContract]
    [System.ServiceModel.OperationContract]
    Task<BaseResponse<CheckVersionDto>> CheckVersionV2(string connectionId);

    /// <summary>
    /// Returns the non-generic BaseResponse, so the caller learns only whether the save succeeded,
    /// with no saved scheduler data sent back.
    /// </summary>
    [OperationContract]
    [System.ServiceModel.OperationContract]
    Task<BaseResponse> SaveTaskScheduler(string connectionId, SaveTaskSchedulerRequest req);

    /// <summary>
    /// 查询任务调度
    /// </summary>
    [OperationContract]
    [System.ServiceModel.OperationContract]
    Task<BaseResponse<List<TaskSchedulerDto>>> QueryTaskScheduler(string connectionId, QueryTaskSchedulerRequest req);

    /// <summary>
    /// Like SaveTaskScheduler, the reply holds only the outcome; GetTaskScheduler and
    /// QueryTaskScheduler are the calls that return scheduler data.
    /// </summary>
    [OperationContract]
    [System.ServiceModel.OperationContract]
    Task<BaseResponse> DeleteTaskScheduler(string connectionId, DeleteTaskSchedulerRequest req);

    [OperationContract]
    [System.ServiceModel.OperationContract]
    Task<BaseResponse<TaskSchedulerDto>> GetTaskScheduler(string connectionId, GetTaskSchedulerRequest req);

    /// <summary>
    /// 升级机器人
    /// </summary>
    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void Upgrade(string connectionId, UpgradeRequestDto req);

    #endregion

    #region 机器人中转操作控制台

    /// <summary>
    /// Operations from here down send console requests through the robot; each one is
    /// request-reply, so the caller waits for the console's answer wrapped in a BaseResponse.
    /// </summary>
    [OperationContract]
    [System.ServiceModel.OperationContract]
    Task<BaseResponse<ProxyShortcutDto>> SaveShortcutAsync(string connectionId, ProxySaveShortcutRequest req);

    [OperationContract]
    [System.ServiceModel.OperationContract]
    Task<BaseResponse<RunJobDto>> ExecuteShortcutAsync(string connectionId, ProxyExecuteShortcutRequest req);

    [OperationContract]
    [System.ServiceModel.OperationContract]
    Task<BaseResponse<ProxyShortcutDto>> GetShortcutAsync(string connectionId, ProxyGetShortcutRequest req);

    [OperationContract]
    [System.ServiceModel.OperationContract]
    Task<BaseResponse> ProxyConsoleLoginAsync(string connectionId, ProxyConsoleLoginRequest req);

    /// <summary>
    /// Synchronous while its neighbors return Tasks; both shapes are request-reply on the wire, so
    /// the difference only changes how the implementation and the caller wait.
    /// </summary>
    [OperationContract]
    [System.ServiceModel.OperationContract]
    BaseResponse ProxyConsoleThirdLogin(string connectionId, ProxyConsoleThirdLoginRequest req);

    /// <summary>
    /// The declaration spans two lines; the request type still defines which console data is
    /// queried, and the reply comes back as a ProxyQueryConsoleDataDto.
    /// </summary>
    [OperationContract]
    [System.ServiceModel.OperationContract]
    Task<BaseResponse<ProxyQueryConsoleDataDto>> ProxyQueryConsoleDataAsync(string connectionId,
        ProxyQueryConsoleDataRequest req);

    [OperationContract]
    [System.ServiceModel.OperationContract]
    Task<BaseResponse<ProxyConsoleOperationDto>> ProxySendConsoleOperation(string connectionId,
        ProxyConsoleOperationRequest req);

    [OperationContract]
    [System.ServiceModel.OperationContract]
    Task<BaseResponse> ProxyConsoleLogoutAsync(string connectionId, ProxyConsoleLogoutRequest req);

    [OperationContract]
    [System.ServiceModel.OperationContract]
    Task<BaseResponse> ProxyRefreshConsoleUserInfoAsync(string connectionId, ProxyRefreshConsoleUserInfoRequest req);

    [OperationContract]
    [System.ServiceModel.OperationContract]
    Task<BaseResponse<List<GlobalTaskSchedulerDto>>> ProxyQueryGlobalTaskScheduler(string connectionId,
        ProxyQueryGlobalTaskSchedulerRequest req);

    /// <summary>
    /// The reply carries a dedicated ProxyBatchCancelJobsResult inside BaseResponse instead of a
    /// bare success flag, so callers read the batch outcome from that result object.
    /// </summary>
    [OperationContract]
    [System.ServiceModel.OperationContract]
    Task<BaseResponse<ProxyBatchCancelJobsResult>> ProxyBatchCancelJobs(string connectionId,
        ProxyBatchCancelJobsRequest req);

    #endregion
}
