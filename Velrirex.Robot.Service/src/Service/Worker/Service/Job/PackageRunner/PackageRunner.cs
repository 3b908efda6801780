/*
 * Prepares and launches the executor process for one job, then controls it through the client
 * controller. Init (or Recovery) builds the ExecutorStartInfo from the job and must come first,
 * the setters then adjust that start info, and Run hands it to the controller caller, whose RunJob
 * calls back into Start to create the executor as the job's user in the chosen session. Run writes
 * the executor's process id, connection id and start time onto the job, and Pause, Stop, Resume
 * and IsAlive read those fields later. With the old recorder set up, Run also starts a
 * screen-recording agent that RecorderWaitTask tracks.
 */
using System.Diagnostics;
using Newtonsoft.Json;
using Velrirex.Robot.Config;
using Velrirex.Robot.Service.Abstractions.Controller.Client.Dto;
using Velrirex.Robot.Service.Abstractions.Controller.Client.Interface;
using Velrirex.Robot.Service.Abstractions.Entity;
using Velrirex.Robot.Service.Abstractions.Model;
using Velrirex.Robot.Workflow.Project;
using ProcessHelper = Velrirex.Robot.Platform.Linux.ProcessHelper;

namespace Velrirex.Robot.Service.Worker.Service.Job.PackageRunner
{
    /// <summary>
    /// Runs one job's package in the executor, which the client controller starts as the job's
    /// user; with the old recorder, the agent records the screen until the executor exits.
    /// </summary>
    internal class PackageRunner : IPackageRunner
    {
        /// <summary>
        /// Arguments longer than this as JSON go to the large-arguments file, not the command line.
        /// </summary>
        private const int MaxCommandLineArgumentsLength = 8 * 1024;

        /// <summary>
        /// Invoked anew on every controller call, so Run, Pause, Stop and Resume each use whatever
        /// caller it returns at that moment.
        /// </summary>
        private readonly Func<IClientControllerCaller> _callerResolver;
        /// <summary>
        /// The job being run, null until Init or Recovery; Run stores the executor's identifiers on
        /// it for the later controller calls and for IsAlive.
        /// </summary>
        private BaseInternalJob _job;
        /// <summary>
        /// Built by Init and changed by the setters; only Run and Start read it, so a setter called
        /// after Run does not reach the running executor.
        /// </summary>
        private ExecutorStartInfo _startInfo;
        private string _videoFilePath;

        public PackageRunner(Func<IClientControllerCaller> callerResolver)
        {
            _callerResolver = callerResolver;
        }

        /// <summary>
        /// Ends when the agent recording the video has exited; null without the old recorder.
        /// </summary>
        public Task RecorderWaitTask { get; private set; }

        /// <summary>
        /// Replaces both the job and the start info, so any setter called before it is lost.
        /// </summary>
        public void Init(BaseInternalJob job)
        {
            _job = job;
            // The job id doubles as the connection id; Run copies it to the job as
            // ExecutorConnectionString, which Pause, Stop and Resume pass to the controller.
            _startInfo = new ExecutorStartInfo
            {
                ConnectionId = job.JobId,
                UserName = job.ExecuteWindowsUserName,
                Sid = job.AsUserSid,
                ProjectPath = job.WorkflowPath,
                ProjectName = job.Name,
                FfmpegPath = GlobalConfig.FfmpegPath,
                IsNeedScreenshot = job.IsNeedScreenshot,
                RunInLocalRdpSession = job.RunInLocalRdpSession,
                LocalRdpSessionId = job.LocalRdpSessionId,
                TargetSessionId = job.TargetSessionId
            };
        }

        /// <summary>
        /// A job whose executor may still run is taken up again as it stands.
        /// </summary>
        public void Recovery(BaseInternalJob job) => Init(job);

        /// <summary>
        /// A null runAsAdmin counts as false; the stored value is returned.
        /// </summary>
        public bool SetRunAsAdmin(bool? runAsAdmin) => _startInfo.RunAsAdmin = runAsAdmin == true;

        public LogLevel SetDefaultLogLevel(LogLevel logLevel) => _startInfo.DefaultLogLevel = logLevel;

        public string SetCulture(string culture) => _startInfo.CultureLang = culture;

        public bool SetEnableErrorLogScreenshot(bool enableErrorLogScreen) => _startInfo.EnableErrorLogScreenshot = enableErrorLogScreen;

        public ConsoleExecutionInfo SetConsoleExecutionInfo(ConsoleExecutionInfo consoleInfo) => _startInfo.ConsoleTriggeredBy = consoleInfo;

        public RunnerArgumentModel SetArgument(IEnumerable<Argument> arguments, string tempLargeArgFileName)
        {
            // Null arguments give an empty dictionary, and two arguments with the same name make
            // ToDictionary throw.
            var model = new RunnerArgumentModel { Arguments = arguments?.ToDictionary(p => p.Name, p => (object)p.Value) ?? new Dictionary<string, object>() };
            var json = JsonConvert.SerializeObject(model.Arguments);
            // The limit counts characters of the JSON text: a 9,000-character JSON exceeds 8,192
            // and goes to the file, while exactly 8,192 characters still go on the command line.
            if (json.Length > MaxCommandLineArgumentsLength)
            {
                File.WriteAllText(tempLargeArgFileName, json);
                // The file replaces the inline arguments, so the executor receives an empty
                // dictionary plus the file name; an existing file of that name is overwritten.
                model = new RunnerArgumentModel { Arguments = new Dictionary<string, object>(), LargeArgumentsFile = tempLargeArgFileName };
            }
            _startInfo.Arguments = model.Arguments;
            _startInfo.LargeArgumentsFile = model.LargeArgumentsFile;
            return model;
        }

        /// <summary>
        /// Reads the project definition at the job's workflow path, so Init must have run first.
        /// </summary>
        public bool CheckHasConsoleDependency() => new ProjectDefinitionModel(_startInfo.ProjectPath).HasConsoleDependency;

        public void SetConsoleDependency(List<ConsoleMarketModel> deps) => _startInfo.ConsoleMarkets = deps;

        public void SetupOldVideoRecord(string videoFilePath)
        {
            _startInfo.UseOldRecorder = true;
            _videoFilePath = videoFilePath;
        }

        public async Task<ExecutorProcessInfo> Run()
        {
            // The controller builds the executor's argument string and calls back here; Start
            // launches the executor, and its process id comes back as an already completed task.
            var info = await _callerResolver().RunJob(_startInfo, args => Task.FromResult(Start(GlobalConfig.ExecutorPath, args)));
            _job.ExecutorProcessId = info.ProcessId;
            _job.ExecutorConnectionString = _startInfo.ConnectionId;
            _job.ExecutorStartTime = DateTime.Now;
            // The recorder is started only after the executor, because its command line carries
            // the executor's process id.
            if (_startInfo.UseOldRecorder)
            {
                var recorderId = Start(GlobalConfig.AgentPath, $"-a RecordVideo --ffmpegPath \"{GlobalConfig.FfmpegPath}\" --recordVideoOutputFileName \"{_videoFilePath}\" --executorProcessId {info.ProcessId}");
                _job.RecorderAgentProcessId = recorderId;
                _job.RecordVideoPath = _videoFilePath;
                _job.VideoStartTime = DateTime.Now;
                // WaitForExit with no timeout holds a thread-pool thread until the agent exits; if
                // the agent is already gone the task completes at once.
                RecorderWaitTask = Task.Run(() => WaitForExit(recorderId));
            }
            return info;
        }

        /// <summary>
        /// The executor and the recorder agent both start as the job's user with the same admin
        /// flag and session settings; the answer is the new process id.
        /// </summary>
        private int Start(string exePath, string args) => ProcessHelper.CreateProcessAsUser(_startInfo.UserName, exePath, args, _startInfo.RunAsAdmin, _startInfo.TargetSessionId, _startInfo.RunInLocalRdpSession, _startInfo.LocalRdpSessionId, 0);

        public void Pause() => _callerResolver().Pause(_job.ExecutorConnectionString);

        public void Stop() => _callerResolver().StopExecutor(_job.ExecutorConnectionString);

        public void Resume() => _callerResolver().Resume(_job.ExecutorConnectionString);

        /// <summary>
        /// A job without an executor process id is not alive; otherwise a zero timeout checks for
        /// exit without waiting.
        /// </summary>
        public bool IsAlive() => _job.ExecutorProcessId is int pid && WaitForExit(pid, 0) == false;

        /// <summary>
        /// Whether the process has exited within the time; a process that is gone counts as
        /// exited.
        /// </summary>
        private static bool WaitForExit(int processId, int milliseconds = Timeout.Infinite)
        {
            try
            {
                // GetProcessById throws ArgumentException when no process has that id, and the
                // catch turns that into exited.
                return Process.GetProcessById(processId).WaitForExit(milliseconds);
            }
            catch (ArgumentException)
            {
                return true;
            }
        }
    }
}
