/*
 * Pushes monitor updates and drives executor processes for one user through IRobotServiceProxy.
 * Each monitor push goes to every connection in the passed-in _monitors map whose context equals
 * this caller's UserContext. A VelrirexProxyException on a connection drops that connection from
 * the map, and the loop goes on to the next one. RunJob registers the executor connection in the
 * passed-in _executors map before starting the workflow. It removes the entry when the process
 * wait task completes or the start throws. The executor control methods hand the connection string
 * straight to the proxy.
 */
using System.Collections.Concurrent;
using BraleVex.DataContract;
using BraleVex.DataContract.Robot;
using BraleVex.DataContract.Robot.Enums;
using Velrirex.Robot.Platform.IPCMigration;
using Velrirex.Robot.Platform.IPCMigration.Exceptions;
using Velrirex.Robot.Service.Abstractions.Controller;
using Velrirex.Robot.Service.Abstractions.Controller.Client.Dto;
using Velrirex.Robot.Service.Abstractions.Controller.Client.Interface;
using Velrirex.Robot.Service.Abstractions.Entity;
using Velrirex.Robot.Service.Abstractions.Model;
using Velrirex.Robot.Service.Abstractions.Service.Dto;
using Velrirex.Robot.Service.Abstractions.Worker;
using Velrirex.Robot.Service.Base;

namespace Velrirex.Robot.Service.Controller
{
    /// <summary>
    /// Calls out to the monitors of one user, and to the executors, over the net.tcp proxy. A
    /// monitor that has gone away is forgotten on the first push that cannot reach it.
    /// </summary>
    internal sealed class ClientControllerCaller : ControllerCallerBase, IClientControllerCaller
    {
        private readonly IRobotServiceProxy _proxy;
        /// <summary>
        /// Maps each monitor connection id to its user. The map is passed in rather than owned, so
        /// a removal in Push is seen by everyone else holding the same map.
        /// </summary>
        private readonly ConcurrentDictionary<string, UserContext> _monitors;
        /// <summary>
        /// Maps each executor connection id to its user. RunJob adds an entry and removes it again.
        /// </summary>
        private readonly ConcurrentDictionary<string, UserContext> _executors;

        public ClientControllerCaller(UserContext context, IRobotServiceProxy proxy, ConcurrentDictionary<string, UserContext> monitors, ConcurrentDictionary<string, UserContext> executors) : base(context)
        {
            _proxy = proxy;
            _monitors = monitors;
            _executors = executors;
        }

        /// <summary>
        /// Runs the given call once for each monitor connection of this caller's user. Only
        /// VelrirexProxyException is caught, so any other exception leaves Push and skips the
        /// connections not yet reached.
        /// </summary>
        private void Push(Action<string> push)
        {
            // The Where runs lazily as the ConcurrentDictionary is enumerated. That enumeration
            // tolerates the TryRemove inside the loop without throwing.
            foreach (var connectionId in _monitors.Where(p => p.Value.Equals(UserContext)).Select(p => p.Key))
            {
                try
                {
                    push(connectionId);
                }
                catch (VelrirexProxyException)
                {
                    // A connection that fails is forgotten, and no further pushes are tried on it.
                    _monitors.TryRemove(connectionId, out _);
                }
            }
        }

        /// <summary>
        /// Makes six proxy calls per monitor, in this order. If one throws a proxy exception, that
        /// monitor is removed and its remaining calls are skipped. For example, IsBoundToConsole
        /// false sends RobotConnectionStatus.Unbound, and a null NextTaskScheduler sends null
        /// through the null-conditional.
        /// </summary>
        public void SendMonitorHeartbeatData(MonitorHeartbeatDto data) => Push(id =>
        {
            _proxy.SetUsers(id, data.WindowsUsers.Select(p => new UserDto { UserName = p }).ToList());
            _proxy.SendPackageVersionLatestJobRecords(id, data.PerPackageVersionJobs.To<JobRecordDto>().ToList());
            _proxy.SetRobotConnectionStatus(id, data.IsBoundToConsole ? RobotConnectionStatus.Connected : RobotConnectionStatus.Unbound);
            _proxy.ProxySetNextRunTaskScheduler(id, data.NextTaskScheduler?.To<GlobalTaskSchedulerDto>());
            _proxy.SendLocalPackagesRefreshKey(id, data.LocalPackagesRefreshKey);
            _proxy.SendConsolePackagesRefreshKey(id, data.ConsolePackagesRefreshKey);
        });

        public void SetRobotConfiguration(Common.UserConfig config) => Push(id => _proxy.SetRobotConfiguration(id, config.ToDto()));

        public void SendErrorMessageToMonitor(string errorMessageKey) => Push(id => _proxy.HandleError(id, errorMessageKey));

        public void SendJobLogToMonitor(JobLog log) => Push(id => _proxy.SendJobLog(id, log.To<LogObject>()));

        public void ReportJobStatus(ReportJobStatusRequest req) => Push(id => _proxy.ReportJobStatus(id, req.To<ReportJobStatusDto>()));

        public void NoticeJobRecordUpdated() => Push(id => _proxy.NoticeJobRecordUpdated(id));

        public void SendConsoleUser(ConsoleUser consoleUser) => Push(id => _proxy.ProxySendConsoleUser(id, consoleUser.To<ProxyConsoleUserDto>()));

        public void SendLastConsoleUser(HistoryConsoleUser historyConsoleUser) => Push(id => _proxy.ProxySendLastConsoleUser(id, historyConsoleUser.To<ProxyConsoleUserDto>()));

        public void NoticeJobPauseToMonitor(string jobId) => Push(id => _proxy.ProxyNoticeJobPause(id, new ProxyNoticeJobPauseRequest { JobId = jobId }));

        public void NoticeJobResumeToMonitor(string jobId) => Push(id => _proxy.ProxyNoticeJobResume(id, new ProxyNoticeJobPauseResume { JobId = jobId }));

        public void SendActivateResult(ActivateInfo info) => Push(id => _proxy.SendActivateInfo(id, info.To<ActivateInfoDto>()));

        /// <summary>
        /// Each monitor connection gets the same two-step sequence as the static overload below.
        /// </summary>
        public void SendUpgradeResult(Abstractions.Service.Dto.UpgradeDto dto) => Push(id => SendUpgradeResult(_proxy, id, dto));

        /// <summary>
        /// Where the console serves the newest installer, when it serves one, then the result.
        /// </summary>
        internal static void SendUpgradeResult(IRobotServiceProxy proxy, string connectionId, Abstractions.Service.Dto.UpgradeDto dto)
        {
            // UpgradeNotify is sent only when OtherInfo is set. The result itself is sent in
            // either case, and always after the notify.
            if (dto.OtherInfo != null)
            {
                proxy.UpgradeNotify(connectionId, dto.OtherInfo);
            }
            proxy.SendUpgradeResult(connectionId, dto.To<BraleVex.DataContract.Robot.UpgradeDto>());
        }

        /// <summary>
        /// Starts the executor through the proxy; the executor's connection is kept under this
        /// caller's user until its process exits, so that what it reports reaches this user's jobs.
        /// </summary>
        public async Task<ExecutorProcessInfo> RunJob(ExecutorStartInfo startInfo, Func<string, Task<int>> executorStartFunc)
        {
            // The indexer overwrites any entry already held under this connection id. The entry is
            // in place before the proxy call is awaited.
            _executors[startInfo.ConnectionId] = UserContext;
            try
            {
                // The executor connection id doubles as the workflow JobId. RobotVersion is null
                // when the version helper returns null, and executorStartFunc is passed through
                // unchanged.
                var res = await _proxy.RunWorkflowAsyncV4(new RunWorkflowDto
                {
                    JobId = startInfo.ConnectionId,
                    UserName = startInfo.UserName,
                    ProjectPath = startInfo.ProjectPath,
                    ProjectName = startInfo.ProjectName,
                    CultureLang = startInfo.CultureLang,
                    Arguments = startInfo.Arguments,
                    LargeArgumentsFilePath = startInfo.LargeArgumentsFile,
                    FfmpegPath = startInfo.FfmpegPath,
                    EnableVideoSubtitleCollect = startInfo.EnableSubtitleCollect,
                    SubtitleFilePath = startInfo.SubtitlePath,
                    RunAsAdmin = startInfo.RunAsAdmin,
                    DefaultLogLevel = (BraleVex.DataContract.Robot.LogLevel)startInfo.DefaultLogLevel,
                    IsNeedScreenshot = startInfo.IsNeedScreenshot,
                    ResultFileName = Common.Consts.Job.OutputResultFileName,
                    RunInLocalRdpSession = startInfo.RunInLocalRdpSession,
                    LocalRdpSessionId = startInfo.LocalRdpSessionId,
                    RobotVersion = Common.Helpers.VersionHelper.GetCurrentVersion()?.ProductVersion,
                    EnableErrorLogScreenshot = startInfo.EnableErrorLogScreenshot,
                    ConsoleMarketURLList = startInfo.ConsoleMarkets?.To<ConsoleMarketURL>().ToList()
                }, executorStartFunc);
                // With default ContinueWith options, the removal runs however the wait task ends:
                // normally, faulted or canceled. The continuation itself is not awaited.
                res.ProcessWaitTask.ContinueWith(t => _executors.TryRemove(startInfo.ConnectionId, out _));
                return new ExecutorProcessInfo { ProcessId = res.ProcessId, ProcessWaitTask = res.ProcessWaitTask };
            }
            catch
            {
                // If the start fails, the entry added above is taken out. The bare throw then
                // rethrows the original exception with its stack trace.
                _executors.TryRemove(startInfo.ConnectionId, out _);
                throw;
            }
        }

        public void StopExecutor(string executorConnectionString) => _proxy.TerminateWorkflow(executorConnectionString);

        public DateTime? GetExecutorLastActiveTime(string executorConnectionString)
        {
            var time = _proxy.GetLastActiveTime(executorConnectionString);
            // A DateTime.MinValue from the proxy means no activity time, and it is returned as
            // null.
            return time == DateTime.MinValue ? null : time;
        }

        public void Pause(string executorConnectionString) => _proxy.Pause(executorConnectionString);

        public void Resume(string executorConnectionString) => _proxy.Resume(executorConnectionString);
    }
}
