/*
 * Service-side proxy. It pushes to monitors by connection id and raises the monitor request
 * events. It adds start and stop, per-connection pause, resume and termination, and workflow
 * launching. Its client events repeat the server adapter's with the same delegate types, several
 * under shorter names.
 */
using BraleVex.DataContract;
using BraleVex.DataContract.Robot;
using Velrirex.DataType.Console;
using Velrirex.Robot.Platform.IPCMigration.Adapter;
using Velrirex.Robot.Platform.IPCMigration.Adapter.Robot;
using System;
using System.ServiceModel;
using System.Threading.Tasks;

namespace Velrirex.Robot.Platform.IPCMigration
{
    public interface IRobotServiceProxy : IMonitorApisWithConnectionId, IServiceCallback, IProxy
    {
        void Start();
        void Stop();

        event Action<string, LogObject> LogReceivedEvent;

        event Action<string, ReportObject> ReportReceivedEvent;

        event Action<string> ClientConnectedSucceedEvent;

        event Action<string, StepResultDto> UpdateStepResultEvent;

        event Func<string, ConsoleRequest, ConsoleResult> RequestConsoleAgentEvent;

        event Action<string, string> OnScreenshotReceivedEvent;

        event Action<string, WorkflowResultDto> OnSendWorkflowResultEvent;

        /// <summary>
        /// Takes a caller-supplied async delegate from string to int alongside the request, so part
        /// of the launch is handed back to the caller.
        /// </summary>
        Task<RunWorkflowResponse> RunWorkflowAsyncV4(RunWorkflowDto req, Func<string, Task<int>> startExecutorFunc);

        DateTime GetLastActiveTime(string connectedId);

        /// <summary>
        /// 暂停执行
        /// </summary>
        void Pause(string executorConnectionString);

        /// <summary>
        /// 继续执行
        /// </summary>
        void Resume(string executorConnectionString);

        /// <summary>
        /// Nullable, so callers must handle a null result.
        /// </summary>
        int? GetExecutorProcessId(string connectedId);
    }
}
