using BraleVex.DataContract;
using BraleVex.DataContract.Robot;
using BraleVex.DataContract.Robot.Enums;
using Velrirex.DataType.Console;
using Velrirex.Robot.Platform.IPCMigration.Adapter.Robot;
using System;
using System.ServiceModel;

namespace Velrirex.Robot.Platform.IPCMigration.Adapter
{
    /// <summary>
    /// The client end of a connection, used by the monitor and the executor alike: it carries the
    /// service API, the pushed-monitor events and executor controls on one object.
    /// </summary>
    public interface IClientConnectionAdapter : IConnectionAdapter, IMonitorAdapter, IServiceApis, IMonitorCallback
    {
        #region Monitor
        /// <summary>
        /// 收到Executor服务端的启动准备好
        /// </summary>
        event Action OnServerRunningEvent;

        /// <summary>
        /// Executor服务端通知继续运行
        /// </summary>
        event Action OnResumeEvent;

        /// <summary>
        /// Executor服务端通知暂停
        /// </summary>
        event Action OnPauseEvent;

        /// <summary>
        /// Executor服务端通知终结任务
        /// </summary>
        event Action OnTerminateWorkflowEvent;

        /// <summary>
        /// 收到Executor服务端通信连接断开/出现问题
        /// </summary>
        event Action OnCommunicationErrorEvent;

        /// <summary>
        /// 收到Executor服务端任务执行的确认（返回报告）
        /// </summary>
        event Action OnConfirmClientDoneEvent;

        /// <summary>
        /// 发送任务执行中的日志
        /// </summary>
        /// <param name="data"></param>
        void SendLogMessage(LogObject data);

        /// <summary>
        /// 设置client的日志级别
        /// </summary>
        /// <param name="levelNumber"></param>
        void SetLogLevel(int levelNumber);

        /// <summary>
        /// 发送任务执行过程中的数据
        /// </summary>
        void SendWorkflowState(ExecutorData data);

        /// <summary>
        /// 断开连接
        /// </summary>
        void DisConnect();

        /// <summary>
        /// 请求退出
        /// </summary>
        void RequestEnd();

        /// <summary>
        /// 连接
        /// </summary>
        void Connect();

        /// <summary>
        /// 检查当前服务端端
        /// </summary>
        /// <param name="timeoutByMilliseconds">检查等待时间</param>
        /// <returns>服务简是否激活，true表示服务端处于激活状态，false表示服务端处于休眠状态</returns>
        bool WaitServerAvailable(int timeoutByMilliseconds);

        /// <summary>
        /// Tells the adapter which id the server gave this connection, so later calls can be
        /// matched to it.
        /// </summary>
        void SetConnectSucceed(string connectedId);

        void UpdateStepResult(StepResultDto stepResultDto);

        /// <summary>
        /// 预留http直连
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ConsoleResult RequestConsoleAgent(ConsoleRequest request);

        /// <summary>
        /// Only a file name crosses the channel, so both ends must be able to resolve that name to
        /// the same file.
        /// </summary>
        void SendScreenshot(string fileName);

        /// <summary>
        /// Sends the final outcome of a workflow run, separate from the step-by-step results in
        /// UpdateStepResult.
        /// </summary>
        void SendWorkflowResult(WorkflowResultDto dto);

        /// <summary>
        /// 发送任务执行报告
        /// </summary>
        /// <param name="reportObject"></param>
        void Report(ReportObject reportObject);
        #endregion
    }
}
