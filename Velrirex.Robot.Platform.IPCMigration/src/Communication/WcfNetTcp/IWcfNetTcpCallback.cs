/*
 * Defines the messages the service pushes back to a connected client over the duplex channel that
 * IWcfNetTcpService names as its CallbackContract. These cover control commands such as pause,
 * resume and terminate, pushes of robot state, users, configuration and license, job records and
 * logs, upgrade and error notices, and data relayed from the console. Every operation is one-way,
 * so the service sends each message without waiting for the client to handle it, and an exception
 * in a client handler is not returned to the service. Each member carries both the CoreWCF and the
 * System.ServiceModel attributes, so one interface describes the contract to both WCF stacks.
 */
using System.Collections.Generic;
using BraleVex.CommonLib;
using BraleVex.DataContract;
using BraleVex.DataContract.Robot;
using BraleVex.DataContract.Robot.Enums;
using CoreWCF;

namespace Velrirex.Robot.Platform.IPCMigration.Communication.WcfNetTcp;

/// <summary>
/// Each attribute set is read by its own WCF stack, so the two must stay in step; setting IsOneWay
/// on only one of them would give the two ends different message exchange patterns for the same
/// operation.
/// </summary>
[ServiceContract]
[System.ServiceModel.ServiceContract]
public interface IWcfNetTcpCallback
{
    /// <summary>
    /// One-way operations must return void, so a result here would mean dropping IsOneWay on both
    /// attributes and making the server wait on the client.
    /// </summary>
    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void OnServerRunning();

    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void Pause();

    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void Resume();

    /// <summary>
    /// Delivery of this command is not acknowledged to the sender, so any outcome the client wants
    /// to report has to travel back as a separate call on the service contract.
    /// </summary>
    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void TerminateWorkflow();

    /// <summary>
    /// Takes no arguments, so the notice itself carries no detail; it only marks the event for the
    /// client that receives it.
    /// </summary>
    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void ConfirmClientDone();

    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void SetRobotConnectionStatus(RobotConnectionStatus connectionStatus);

    /// <summary>
    /// The whole user list travels as one message, so its serialized size counts against the
    /// binding's configured maximum message size.
    /// </summary>
    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void SetUsers(List<UserDto> users);

    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void SetRobotBindConfig(RobotBindConfigDto bindConfig);

    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void NoticeActivateFinish();

    /// <summary>
    /// 设置激活方式
    /// </summary>
    /// <param name="activateType"></param>
    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void SetActivateType(ActivateTypes activateType);

    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void SetRobotName(string name);

    /// <summary>
    /// The records arrive as a complete list in a single push, not one message per record.
    /// </summary>
    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void SendPackageVersionLatestJobRecords(List<JobRecordDto> records);

    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void ReportJobStatus(ReportJobStatusDto dto);

    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void SetRobotConfiguration(RobotConfigurationDto conf);

    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void SetRobotVersion(string version);

    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void SendMachineCode(string machineCode);

    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void UpgradeNotify(string newVersionDownloadUrl);

    /// <summary>
    /// Only a message key crosses the channel here, while HandleErrorCode sends a typed error code;
    /// the client turns either into the text it shows.
    /// </summary>
    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void HandleError(string errorMessageKey);

    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void HandleErrorCode(ErrorCodes errorCode);

    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void SetLicenseInfo(LicenseInfoDto license);

    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void SetRobotType(RobotType type);

    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void SendJobLog(LogObject log);

    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void SendActivateInfo(ActivateInfoDto dto);

    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void SendUpgradeResult(UpgradeDto dto);

    /// <summary>
    /// 数据同步，下次执行任务调度
    /// </summary>
    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void SetNextRunTaskScheduler(TaskSchedulerDto req);

    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void Notice(NoticeObject noticeObject);

    /// <summary>
    /// 通知客户端执行记录已更新，客户端收到通知后会重新查询执行记录
    /// </summary>
    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void NoticeJobRecordUpdated();

    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void SendLocalPackagesRefreshKey(string req);

    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void SendConsolePackagesRefreshKey(string req);

    #region 机器人中转控制台操作的callback方法

    /// <summary>
    /// The operations from here down carry console data relayed through the robot; like the rest of
    /// this contract they are one-way, so the server never learns whether the client processed
    /// them.
    /// </summary>
    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void ProxySendConsoleUser(ProxyConsoleUserDto req);

    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void ProxySendLastConsoleUser(ProxyConsoleUserDto req);

    /// <summary>
    /// Uses GlobalTaskSchedulerDto, not the TaskSchedulerDto taken by SetNextRunTaskScheduler, so
    /// the two schedule pushes cannot be interchanged.
    /// </summary>
    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void ProxySetNextRunTaskScheduler(GlobalTaskSchedulerDto req);

    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void ProxyNoticeJobPause(ProxyNoticeJobPauseRequest req);

    /// <summary>
    /// The payload type differs from the one ProxyNoticeJobPause takes, so the client tells pause
    /// and resume apart by the operation called, not by inspecting the payload.
    /// </summary>
    [OperationContract(IsOneWay = true)]
    [System.ServiceModel.OperationContract(IsOneWay = true)]
    void ProxyNoticeJobResume(ProxyNoticeJobPauseResume req);

    #endregion
}
