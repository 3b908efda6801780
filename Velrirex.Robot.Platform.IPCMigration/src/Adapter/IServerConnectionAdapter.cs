/*
 * Server side of the connection. It combines pushes to monitors addressed by connection id, the
 * events raised for monitor requests, and its own lifecycle and workflow controls. Most
 * client-facing events here carry the sender's connection id first. Their payload types match
 * client-side calls such as log messages, reports, step results, screenshots and workflow results.
 */
using BraleVex.DataContract;
using BraleVex.DataContract.Robot;
using Velrirex.DataType.Console;
using Velrirex.Robot.Platform.IPCMigration.Adapter.Robot;
using System;

namespace Velrirex.Robot.Platform.IPCMigration.Adapter
{
    public interface IServerConnectionAdapter : IConnectionAdapter, IMonitorApisWithConnectionId, IServiceAdapter
        , IServiceCallback
    {
        #region Service
        void Stop();

        /// <summary>
        /// Start reports success as a bool, unlike Stop, which returns nothing.
        /// </summary>
        bool Start();

        bool IsRunning();

        void SetServerRunning();

        event Action<string, LogObject> OnClientLogReceivedEvent;

        event Action<string, ReportObject> OnClientReportReceivedEvent;

        /// <summary>
        /// 收到Monitor设置日志消费调整等级
        /// </summary>
        event Action<int> OnClientLogLevelSettedEvent;

        /// <summary>
        /// 收到Monitor工作流执行的最后情况
        /// </summary>
        event Action<ExecutorData> OnClientWorkflowStateReceivedEvent;

        event Action<string /*connectedId*/> OnClientConnectSucceedEvent;

        event Action<string, StepResultDto> OnUpdateStepResultEvent;

        /// <summary>
        /// Invoking a multicast Func returns only the last attached handler's result, so attach a
        /// single handler if the console result matters.
        /// </summary>
        event Func<string, ConsoleRequest, ConsoleResult> OnRequestConsoleAuthAgentEvent;

        event Action<string, string> OnScreenshotReceivedEvent;

        event Action<string, WorkflowResultDto> OnSendWorkflowResultEvent;

        /// <summary>
        /// 暂停Monitor和Executor的通信
        /// </summary>
        /// <param name="executorConnectionString">确定要暂停的Executor</param>
        void Pause(string executorConnectionString);

        /// <summary>
        /// 恢复Monitor和Executor的通信
        /// </summary>
        /// <param name="executorConnectionString">确定要恢复的Executor</param>
        void Resume(string executorConnectionString);

        /// <summary>
        /// 终结工作流
        /// </summary>
        void TerminateWorkflow();

        /// <summary>
        /// 终结执行
        /// </summary>
        void TerminateWorkflow(string connectedId);

        /// <summary>
        /// 清理Monitor端的回调Event
        /// </summary>
        void CleanupClient(string connectedId);

        DateTime GetLastActiveTime(string connectedId);

        #endregion
    }
}
