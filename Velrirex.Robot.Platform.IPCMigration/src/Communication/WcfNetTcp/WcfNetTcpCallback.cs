/*
 * Receives the callback operations of IWcfNetTcpCallback and turns each one into a .NET event:
 * every method only raises its matching event, passing its argument through unchanged. Code that
 * owns an instance subscribes to the events it needs before calls start arriving. A call that
 * arrives while its event has no subscriber is dropped, because each raise uses the
 * null-conditional operator. Handlers run synchronously on the thread the callback arrived on, so
 * a slow handler delays the return to the caller, and an exception thrown by a handler leaves the
 * callback method.
 */
using System.ServiceModel;
using BraleVex.CommonLib;
using BraleVex.DataContract;
using BraleVex.DataContract.Robot;
using BraleVex.DataContract.Robot.Enums;
using CoreWCF;
using SharedResources;

namespace Velrirex.Robot.Platform.IPCMigration.Communication.WcfNetTcp
{
    /// <summary>
    /// Both the CoreWCF and the System.ServiceModel forms of the attribute are set.
    /// UseSynchronizationContext = false keeps callbacks off any UI synchronization context.
    /// ConcurrencyMode.Multiple lets several callbacks run at once, so handlers must tolerate
    /// concurrent calls from different threads.
    /// </summary>
    [CoreWCF.CallbackBehavior(UseSynchronizationContext = false)]
    [System.ServiceModel.CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = System.ServiceModel.ConcurrencyMode.Multiple)]
    public sealed class WcfNetTcpCallback : IWcfNetTcpCallback
    {
        /// <summary>
        /// Proxy终止工作流
        /// </summary>
        public event Action TerminateWorkflowCallbackEvent;

        /// <summary>
        /// Proxy通知客户端OnDone事件处理完毕,客户端隔5秒后调用client.InitiateCloseAndAbortAsync(() => { }).Wait() 并退出
        /// </summary>
        public event Action ConfirmClientDoneEvent;

        /// <summary>
        /// 继续执行
        /// </summary>
        public event Action ResumeCallbackEvent;

        /// <summary>
        /// Raised by Pause with no payload; it pairs with ResumeCallbackEvent.
        /// </summary>
        public event Action PauseCallbackEvent;

        /// <summary>
        /// Raised by OnServerRunning; it carries no data, so subscribers learn only that the call
        /// arrived.
        /// </summary>
        public event Action ServerRunningCallbackEvent;

        /// <summary>
        /// 可能更新封版等激活信息, 机器人需要及时查询status
        /// </summary>
        public event Action<RobotConnectionStatus> OnSetRobotConnectionStatusEvent;

        /// <summary>
        /// 发送服务器内全部用户列表
        /// </summary>
        public event Action<List<UserDto>> OnSetUsersEvent;

        /// <summary>
        /// Raised by SetRobotBindConfig with the RobotBindConfigDto exactly as received, which may
        /// be null.
        /// </summary>
        public event Action<RobotBindConfigDto> OnSetRobotBindConfigEvent;

        /// <summary>
        /// 通知"前端激活完成"事件
        /// </summary>
        public event Action OnNoticeActivateFinishEvent;

        /// <summary>
        /// 修改机器人激活类型
        /// </summary>
        public event Action<ActivateTypes> OnSetActivateTypeEvent;

        /// <summary>
        /// 修改机器人名称
        /// </summary>
        public event Action<string> OnSetRobotNameEvent;

        /// <summary>
        /// 发送JobRecord集合
        /// </summary>
        public event Action<List<JobRecordDto>> OnSendPackageVersionLatestJobRecordsEvent;

        /// <summary>
        /// Raised by ReportJobStatus; every subscriber receives the same ReportJobStatusDto object
        /// reference.
        /// </summary>
        public event Action<ReportJobStatusDto> OnReportJobStatusEvent;

        /// <summary>
        /// 修改机器人配置
        /// </summary>
        public event Action<RobotConfigurationDto> OnSetRobotConfigurationEvent;

        /// <summary>
        /// 从Client获取RobotVersion
        /// </summary>
        public event Action<string> OnSetRobotVersionEvent;

        /// <summary>
        /// 发送机器人机器码
        /// </summary>
        public event Action<string> OnSendMachineCodeEvent;

        /// <summary>
        /// 通知Client升级机器人
        /// </summary>
        public event Action<string> OnUpgradeNotifyEvent;

        public event Action<CheckVersionDto> OnSendCheckVersionResultEvent;

        public event Action<UpgradeDto> OnSendUpgradeResultEvent;

        /// <summary>
        /// 在客户端UI上显示异常
        /// </summary>
        public event Action<string> OnHandleErrorEvent;

        /// <summary>
        /// 在客户端UI上显示错误码对应的异常
        /// </summary>
        public event Action<ErrorCodes> OnHandleErrorCodeEvent;

        /// <summary>
        /// 从老代码看,此方法是服务端请求客户端(此方法有空调用)获取Client端机器人的LicenseCode
        /// </summary>
        public event Action<LicenseInfoDto> OnSetLicenseInfoEvent;

        /// <summary>
        /// Raised by SetRobotType with the RobotType value as received.
        /// </summary>
        public event Action<RobotType> OnSetRobotTypeEvent;

        /// <summary>
        /// 机器人发送Job执行过程中的日志
        /// </summary>
        public event Action<LogObject> OnSendJobLogEvent;

        /// <summary>
        /// Raised by SendActivateInfo; unlike its neighbours, its name has no Event suffix.
        /// </summary>
        public event Action<ActivateInfoDto> OnSendActivateInfo;

        /// <summary>
        /// Raised by SetNextRunTaskScheduler. The Proxy-prefixed scheduler notice uses a separate
        /// event and a GlobalTaskSchedulerDto, so a handler here does not see it.
        /// </summary>
        public event Action<TaskSchedulerDto> OnSetNextRunTaskSchedulerEvent;

        /// <summary>
        /// Raised by Notice with the NoticeObject as received.
        /// </summary>
        public event Action<NoticeObject> OnNoticedEvent;

        /// <summary>
        /// No job record data travels with this event; subscribers must fetch any details they need
        /// themselves.
        /// </summary>
        public event Action OnJobRecordUpdateReceivedEvent;

        /// <summary>
        /// 缓存机器人能识别的Package的文件夹Key
        /// </summary>
        public event Action<string> OnSendLocalPackagesRefreshKeyEvent;

        /// <summary>
        /// Raised by ProxySendConsoleUser. ProxySendLastConsoleUser uses the same DTO type but has
        /// its own event below, so a handler on one does not see the other.
        /// </summary>
        public event Action<ProxyConsoleUserDto> OnProxySendConsoleUserEvent;

        /// <summary>
        /// 缓存从机器人控制台获取的Package的文件夹Key
        /// </summary>
        public event Action<string> OnSendConsolePackagesRefreshKeyEvent;

        /// <summary>
        /// Each of these four events is raised only by the Proxy-prefixed method with the matching
        /// name: ProxySendLastConsoleUser, ProxySetNextRunTaskScheduler, ProxyNoticeJobPause and
        /// ProxyNoticeJobResume.
        /// </summary>
        public event Action<ProxyConsoleUserDto> OnProxySendLastConsoleUserEvent;
        public event Action<GlobalTaskSchedulerDto> OnProxySetNextRunTaskSchedulerEvent;
        public event Action<ProxyNoticeJobPauseRequest> OnProxyNoticeJobPauseEvent;
        public event Action<ProxyNoticeJobPauseResume> OnProxyNoticeJobResumeEvent;

        /// <summary>
        /// Every method from here down follows one pattern. ?.Invoke reads the delegate once, so a
        /// handler removed on another thread between the check and the call cannot cause a
        /// NullReferenceException. When there are several handlers, they run in subscription order
        /// until one throws.
        /// </summary>
        public void OnServerRunning()
        {
            ServerRunningCallbackEvent?.Invoke();
        }

        /// <summary>
        /// 继续执行
        /// </summary>
        public void Resume()
        {
            ResumeCallbackEvent?.Invoke();
        }

        public void Pause()
        {
            // Raised without arguments; any paused state is kept by the subscribers, not by this
            // class.
            PauseCallbackEvent?.Invoke();
        }

        /// <summary>
        /// Proxy终止工作流
        /// </summary>
        public void TerminateWorkflow()
        {
            TerminateWorkflowCallbackEvent?.Invoke();
        }

        /// <summary>
        /// Proxy通知客户端OnDone事件处理完毕,客户端隔5秒后调用client.InitiateCloseAndAbortAsync(() => { }).Wait() 并退出
        /// </summary>
        public void ConfirmClientDone()
        {
            // The five-second wait and close described above happen in subscribers, not here; this
            // method only raises the event and returns.
            ConfirmClientDoneEvent?.Invoke();
        }

        public void SetRobotConnectionStatus(RobotConnectionStatus connectionStatus)
        {
            // The enum value is forwarded without any range check, so a value outside the defined
            // members reaches subscribers as is.
            OnSetRobotConnectionStatusEvent?.Invoke(connectionStatus);
        }

        public void SetUsers(List<UserDto> users)
        {
            // The list reference is passed, not copied, so a handler that changes the list changes
            // what later handlers see.
            OnSetUsersEvent?.Invoke(users);
        }

        public void SetRobotBindConfig(RobotBindConfigDto bindConfig)
        {
            OnSetRobotBindConfigEvent?.Invoke(bindConfig);
        }

        public void NoticeActivateFinish()
        {
            OnNoticeActivateFinishEvent?.Invoke();
        }

        public void SetActivateType(ActivateTypes activateType)
        {
            OnSetActivateTypeEvent?.Invoke(activateType);
        }

        public void SetRobotName(string name)
        {
            OnSetRobotNameEvent?.Invoke(name);
        }

        public void SendPackageVersionLatestJobRecords(List<JobRecordDto> records)
        {
            OnSendPackageVersionLatestJobRecordsEvent?.Invoke(records);
        }

        public void ReportJobStatus(ReportJobStatusDto dto)
        {
            OnReportJobStatusEvent?.Invoke(dto);
        }

        public void SetRobotConfiguration(RobotConfigurationDto conf)
        {
            OnSetRobotConfigurationEvent?.Invoke(conf);
        }

        public void SetRobotVersion(string version)
        {
            OnSetRobotVersionEvent?.Invoke(version);
        }

        public void SendMachineCode(string machineCode)
        {
            OnSendMachineCodeEvent?.Invoke(machineCode);
        }

        public void UpgradeNotify(string newVersionDownloadUrl)
        {
            // The parameter is a download URL, and subscribers receive that text as the event's
            // plain string payload.
            OnUpgradeNotifyEvent?.Invoke(newVersionDownloadUrl);
        }

        public void SendUpgradeResult(UpgradeDto dto)
        {
            OnSendUpgradeResultEvent?.Invoke(dto);
        }

        public void HandleError(string errorMessageKey)
        {
            // The parameter is named as a message key; it reaches OnHandleErrorEvent subscribers
            // untranslated.
            OnHandleErrorEvent?.Invoke(errorMessageKey);
        }

        public void HandleErrorCode(ErrorCodes errorCode)
        {
            OnHandleErrorCodeEvent?.Invoke(errorCode);
        }

        public void SetLicenseInfo(LicenseInfoDto license)
        {
            OnSetLicenseInfoEvent?.Invoke(license);
        }

        public void SetRobotType(RobotType type)
        {
            OnSetRobotTypeEvent?.Invoke(type);
        }

        /// <summary>
        /// 机器人发送Job执行过程中的日志
        /// </summary>
        public void SendJobLog(LogObject log)
        {
            OnSendJobLogEvent?.Invoke(log);
        }

        public void SendActivateInfo(ActivateInfoDto dto)
        {
            OnSendActivateInfo?.Invoke(dto);
        }

        public void SetNextRunTaskScheduler(TaskSchedulerDto req)
        {
            OnSetNextRunTaskSchedulerEvent?.Invoke(req);
        }

        public void Notice(NoticeObject noticeObject)
        {
            OnNoticedEvent?.Invoke(noticeObject);
        }

        public void NoticeJobRecordUpdated()
        {
            // Raises OnJobRecordUpdateReceivedEvent, whose name does not mirror this method's
            // name.
            OnJobRecordUpdateReceivedEvent?.Invoke();
        }

        /// <summary>
        /// 缓存机器人能识别的Package的文件夹Key
        /// </summary>
        public void SendLocalPackagesRefreshKey(string req)
        {
            OnSendLocalPackagesRefreshKeyEvent?.Invoke(req);
        }

        public void SendConsolePackagesRefreshKey(string req)
        {
            // Same shape as SendLocalPackagesRefreshKey, but feeds the console-package key event,
            // which keeps the two keys apart.
            OnSendConsolePackagesRefreshKeyEvent?.Invoke(req);
        }

        public void ProxyNoticeJobResume(ProxyNoticeJobPauseResume req)
        {
            // The resume notice takes a ProxyNoticeJobPauseResume, a different type from the
            // ProxyNoticeJobPauseRequest used for pause.
            OnProxyNoticeJobResumeEvent?.Invoke(req);
        }

        public void ProxyNoticeJobPause(ProxyNoticeJobPauseRequest req)
        {
            OnProxyNoticeJobPauseEvent?.Invoke(req);
        }

        public void ProxySetNextRunTaskScheduler(GlobalTaskSchedulerDto req)
        {
            OnProxySetNextRunTaskSchedulerEvent?.Invoke(req);
        }

        public void ProxySendLastConsoleUser(ProxyConsoleUserDto req)
        {
            OnProxySendLastConsoleUserEvent?.Invoke(req);
        }

        public void ProxySendConsoleUser(ProxyConsoleUserDto req)
        {
            OnProxySendConsoleUserEvent?.Invoke(req);
        }
    }
}
