/*
 * Calls that a client controller makes toward monitor and executor processes: starting, stopping,
 * pausing and resuming executors, and pushing job logs, job status, activation, upgrade, console
 * user and configuration updates to the monitor.
 */
using Velrirex.Robot.Common.Models;
using Velrirex.Robot.Service.Abstractions.Controller.Client.Dto;
using Velrirex.Robot.Service.Abstractions.Entity;
using Velrirex.Robot.Service.Abstractions.Model;
using Velrirex.Robot.Service.Abstractions.Service.Dto;
using System;
using System.Threading.Tasks;

namespace Velrirex.Robot.Service.Abstractions.Controller.Client.Interface
{
    public interface IClientControllerCaller : IControllerCaller
    {
        void SendErrorMessageToMonitor(string errorMessageKey);
        /// <summary>
        /// RunJob takes the start info and a caller-supplied start function that maps a string to
        /// an integer task, and returns the resulting process info.
        /// </summary>
        Task<ExecutorProcessInfo> RunJob(ExecutorStartInfo startInfo, Func<string, Task<int>> executorStartFunc);
        void SendMonitorHeartbeatData(MonitorHeartbeatDto data);
        /// <summary>
        /// These executor methods address an executor by its connection string.
        /// </summary>
        void StopExecutor(string executorConnectionString);
        DateTime? GetExecutorLastActiveTime(string executorConnectionString);
        void SendJobLogToMonitor(JobLog log);
        void ReportJobStatus(ReportJobStatusRequest req);
        void NoticeJobRecordUpdated();
        void SendActivateResult(ActivateInfo info);
        void SendUpgradeResult(UpgradeDto dto);
        void SendConsoleUser(ConsoleUser consoleUser);
        void SendLastConsoleUser(HistoryConsoleUser historyConsoleUser);
        void Resume(string executorConnectionString);
        void Pause(string executorConnectionString);
        void SetRobotConfiguration(Common.UserConfig config);
        void NoticeJobPauseToMonitor(string jobId);
        void NoticeJobResumeToMonitor(string jobId);
    }
}
