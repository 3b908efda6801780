/*
 * Serves one Windows user: calls from the monitor or from the console link become calls on the
 * user's service center, run requests become InternalJob objects queued on the job service, and
 * state changes go back to the monitors through MonitorHeartbeat. Start has to run once after
 * construction, because it hooks the console and scheduler callbacks before it starts the
 * services. The controller caller is fetched through a resolver at each send rather than kept.
 * Members that read optional services with ?. fall back to empty, false or null values when a
 * service is not registered.
 */
using System.Globalization;
using Velrirex.Robot.Common;
using Velrirex.Robot.Common.Enums;
using Velrirex.Robot.Common.Helpers;
using Velrirex.Robot.Config;
using Velrirex.Robot.Service.Abstractions.ConsoleProxy;
using Velrirex.Robot.Service.Abstractions.Controller.Client.Interface;
using Velrirex.Robot.Service.Abstractions.Entity;
using Velrirex.Robot.Service.Abstractions.Model;
using Velrirex.Robot.Service.Abstractions.Service.ConsoleCommunication.Dto;
using Velrirex.Robot.Service.Abstractions.Service.Dto;
using Velrirex.Robot.Service.Abstractions.Service.Scheduler.Dto;
using Velrirex.Robot.Service.Abstractions.Worker;
using Velrirex.Robot.Service.Abstractions.Worker.Console.Model;
using Velrirex.Robot.Service.Abstractions.Worker.Job.Dto;
using Velrirex.Robot.Service.Base;
using Velrirex.Robot.Service.BL;
using Velrirex.Robot.Service.Manager;
using Velrirex.Robot.Service.Worker.Attributes;
using TaskScheduler = Velrirex.Robot.Service.Abstractions.Entity.TaskScheduler;

namespace Velrirex.Robot.Service.Worker
{
    /// <summary>
    /// One Windows user's front over its service center. It is created as a class proxy with the
    /// authorize and exception interceptors, so its members are virtual; the members that run jobs
    /// carry [Authorize].
    /// </summary>
    public class UserWorker
    {
        /// <summary>
        /// Called at each send, so every message goes to whatever caller the resolver yields at
        /// that moment.
        /// </summary>
        private readonly Func<IClientControllerCaller> _callerResolver;
        /// <summary>
        /// Feeds the user list in heartbeats and is handed to the console link.
        /// </summary>
        private readonly Func<List<string>> _getWindowsUsers;

        public UserWorker(UserContext userContext, WindowsUser user, IServiceCenter serviceCenter, Func<IClientControllerCaller> callerResolver, Func<List<string>> getWindowsUsers)
        {
            UserContext = userContext;
            User = user;
            ServiceCenter = serviceCenter;
            _callerResolver = callerResolver;
            _getWindowsUsers = getWindowsUsers;
            // Only the device machine code is given to the telemetry; the other arguments stay
            // null.
            Telemetry = new Telemetry(null, null, GlobalConfig.DeviceMachineCode, null);
        }

        public UserContext UserContext { get; }
        public WindowsUser User { get; }
        public IServiceCenter ServiceCenter { get; }
        public virtual Telemetry Telemetry { get; }

        /// <summary>
        /// The == true comparison turns a missing activation service into false, as IsConnected
        /// does for the console service.
        /// </summary>
        public virtual bool IsActivated => ServiceCenter.ActivateService?.IsActivated == true;
        public virtual bool IsConnected => ServiceCenter.ConsoleCommunicationService?.IsConnected == true;
        public virtual CultureInfo Culture => ServiceCenter.ConfigService.CurrentCulture;

        public virtual ActivateType GetActivateType() => ServiceCenter.ActivateService?.ActivateType ?? ActivateType.None;

        /// <summary>
        /// Hands the console link what it asks of the worker and tells the monitors when it
        /// connects, the robot is unbound or the console user changes, then starts the services.
        /// The task schedulers run their jobs through this worker's licence check, and a change of
        /// them pushes the next one to the monitors.
        /// </summary>
        public virtual void Start()
        {
            // Without a console service this whole block is skipped, but the scheduler hooks and
            // the service start below still run.
            var console = ServiceCenter.ConsoleCommunicationService;
            if (console != null)
            {
                console.GetWindowsUsers = _getWindowsUsers;
                // The run goes to a pool thread, so the console's handler returns at once. The
                // call is made on this, and since the worker is a class proxy the virtual
                // RunConsoleJob resolves to the intercepted override, so its Authorize check still
                // applies.
                console.RunJob = req => Task.Run(() => RunConsoleJob(req));
                // A stop without a job id (the gateway's, or one at the end of a floating licence)
                // stops the current job, or only a console's one when the console asks so.
                console.StopJob = req => Task.Run(() => StopJob(new StopJobRequest(UserContext.WindowsUserName, null) { JobId = req.JobId ?? (ServiceCenter.JobService.GetCurrentJob() is { } current && (!req.IsOnlyStopConsoleJob || current.Source == JobSource.Console) ? current.JobId : null), UserName = req.Operator }));
                // The query is answered straight away with the same request id, so the console can
                // match the reply.
                console.OnQueryJobLogsRequested = (requestId, query) => console.ReportLogsQueryResult(requestId, QueryJobLogs(query));
                // Saving runs on a pool thread; the console gets the task, not the saved config.
                console.SyncConfigReceived = req => Task.Run(() => SaveConsoleConfig(req));
                // A resync request is answered with the current user config, not with what the
                // console last sent.
                console.ResyncConfigReceived = () => console.SyncConfig(new UserConfigModel(GetUserConfig()));
                // The console's upgrade command is answered to the monitors as the monitor's Upgrade.
                console.UpgradeAsync = token => Task.Run(() => _callerResolver().SendUpgradeResult(Upgrade()));
                // Every raised config change is forwarded to the console with the new value taken
                // from e.Current.
                ServiceCenter.ConfigService.OnUserConfigChanged += (s, e) => console.SyncConfig(new UserConfigModel(e.Current));
                // On each connect the console gets the Windows users, syncs the local task
                // schedulers and refreshes its own, and the monitors get a heartbeat showing the
                // new connection.
                console.OnConnected += (s, e) =>
                {
                    console.UpdateWindowsUser();
                    console.SyncTaskScheduler();
                    console.RefreshConsoleTaskScheduler();
                    MonitorHeartbeat();
                };
                // A changed console user is passed on to the monitors as is.
                console.ConsoleUserUpdated += (s, user) => _callerResolver().SendConsoleUser(user);
                // After an unbind the monitors get fresh activation info and a heartbeat, so they
                // show the robot as unbound.
                console.OnUnbindEvent += (s, e) =>
                {
                    _callerResolver().SendActivateResult(GetActivateInfo());
                    MonitorHeartbeat();
                };
            }
            // The callbacks are members of the concrete SchedulerService class, so another
            // implementation of the interface gets no job runner and no change hook.
            if (ServiceCenter.SchedulerService is Service.Scheduler.SchedulerService scheduler)
            {
                // A delegate to the virtual method binds to the proxy's override, so scheduled
                // runs also pass the Authorize check.
                scheduler.RunJob = RunScheduledJob;
                // Any change of the local schedulers refreshes the next run the monitors show and,
                // when a console service exists, the console's copy.
                scheduler.OnTaskSchedulerChanged = (_, _) =>
                {
                    MonitorHeartbeat();
                    console?.SyncTaskScheduler();
                };
            }
            // The services start only after every hook above is set, so a connect or scheduler
            // change during start already finds its handler.
            ServiceCenter.Start();
            // The job service starts last and gets the resolver rather than a fixed caller.
            ServiceCenter.JobService?.Start(_callerResolver);
        }

        #region Robot, config, monitor
        /// <summary>
        /// The name falls back to the localized default both when there is no console service and
        /// when the console has no robot name.
        /// </summary>
        public virtual RobotInfoDto GetRobotInfo() => new RobotInfoDto
        {
            IsActivated = IsActivated,
            Name = ServiceCenter.ConsoleCommunicationService?.RobotName ?? ResourceManager.GetDefaultRobotName(Culture),
            Version = VersionHelper.GetCurrentVersion()?.ProductVersion,
            MachineCode = GetMachineCode(),
            Sku = ServiceCenter.ActivateService?.Sku?.ToString(),
            WorkerName = UserContext.WindowsUserName,
            IsConnected = ServiceCenter.ConsoleCommunicationService?.IsConnected
        };

        public virtual string GetMachineCode() => ServiceCenter.LicenseService.MachineCode;

        public virtual UserConfig GetUserConfig() => ServiceCenter.ConfigService.UserConfig;

        public virtual void SaveUserConfig(UserConfigModel config) => ServiceCenter.ConfigService.SaveUserConfig(config);

        /// <summary>
        /// The settings a config from the console carries replace the user's, under the console's
        /// config id, and the config goes to the user's monitors.
        /// </summary>
        private void SaveConsoleConfig(Abstractions.Worker.Console.Dto.SycnConfigReceivedReq req)
        {
            // Starts from a copy of the current config; each request field left null keeps the
            // current value. A request with only LogRetainDays = 7 changes LogStorageMaxDay to 7
            // and nothing else. Some names differ between the two sides: UnlockScreenWhenExecuting
            // sets ConsoleSessionHold, and RunOnStartup sets STARTUP.
            var config = new UserConfigModel(GetUserConfig());
            config.EnableLogStorageByDay = req.EnableLogCleaning ?? config.EnableLogStorageByDay;
            config.LogStorageMaxDay = req.LogRetainDays ?? config.LogStorageMaxDay;
            config.EnableVideoStorageByDay = req.EnableVideoCleaningByDays ?? config.EnableVideoStorageByDay;
            config.VideoStorageMaxDay = req.VideoRetainDays ?? config.VideoStorageMaxDay;
            config.EnableVideoStorageBySize = req.EnableVideoCleaningBySize ?? config.EnableVideoStorageBySize;
            config.VideoStorageMaxG = req.VideoRetainSize ?? config.VideoStorageMaxG;
            config.STARTUP = req.RunOnStartup ?? config.STARTUP;
            config.MinimizeWhenExecuting = req.MinimizeWhenExecuting ?? config.MinimizeWhenExecuting;
            config.EnableErrorLogScreenshot = req.EnableErrorLogScreenshot ?? config.EnableErrorLogScreenshot;
            config.EnablePipShareClipboard = req.EnablePipShareClipboard ?? config.EnablePipShareClipboard;
            config.EnableProgressNotice = req.EnableProgressNotice ?? config.EnableProgressNotice;
            config.RdpSessionHold = req.RdpSessionHold ?? config.RdpSessionHold;
            config.ConsoleSessionHold = req.UnlockScreenWhenExecuting ?? config.ConsoleSessionHold;
            config.UnlockUserName = req.UnlockUserName ?? config.UnlockUserName;
            config.PrimaryScreenResolution = req.PrimaryScreenResolution ?? config.PrimaryScreenResolution;
            config.ConfigId = req.ConfigId ?? config.ConfigId;
            SaveUserConfig(config);
            // The config is read back after saving, so the monitors get the stored values.
            _callerResolver().SetRobotConfiguration(GetUserConfig());
        }

        /// <summary>
        /// RobotVersion comes from a full GetRobotInfo call, which also reads the activation and
        /// console state.
        /// </summary>
        public virtual MonitorInitDto MonitorInit() => new MonitorInitDto
        {
            UserConfig = GetUserConfig(),
            MachineCode = GetMachineCode(),
            RobotVersion = GetRobotInfo().Version
        };

        /// <summary>
        /// Sends the monitors of this user the state they show: users, latest jobs, next schedule,
        /// bind state and the package refresh keys.
        /// </summary>
        public virtual void MonitorHeartbeat()
        {
            var console = ServiceCenter.ConsoleCommunicationService;
            // The next schedule is the earlier of the local scheduler's next run and the
            // console's, with nulls dropped. With a local run at 09:00 and a console run at 08:30,
            // the console's is sent; with neither, MinBy over the empty sequence gives null.
            // Without a job service the job list is empty rather than null.
            _callerResolver().SendMonitorHeartbeatData(new MonitorHeartbeatDto
            {
                WindowsUsers = _getWindowsUsers(),
                PerPackageVersionJobs = ServiceCenter.JobService?.GetRunningList().Select(p => p.To<JobModel>()).ToList() ?? new List<JobModel>(),
                IsBoundToConsole = console?.IsBound == true,
                NextTaskScheduler = new[] { ServiceCenter.SchedulerService?.GetNext()?.ToGlobalModel(), console?.GetNextConsoleTaskScheduler(null) }.Where(p => p != null).MinBy(p => p.NextRunTime),
                LocalPackagesRefreshKey = ServiceCenter.LocalPackageService?.PackagesKey.ToString(),
                ConsolePackagesRefreshKey = console?.PackagesKey.ToString()
            });
        }

        public virtual void SendTelemetryLog(SendTelemetryLogRequest req) => Telemetry.ReportLog(req.Types, req.OuterData);

        public virtual Task Test() => Task.CompletedTask;
        #endregion

        #region Local packages
        public virtual List<PackageDto> GetLocalPackages(GetLocalPackagesRequest req) => ServiceCenter.LocalPackageService.GetPackages(req.SearchPattern).To<PackageDto>().ToList();

        public virtual List<PackageDto> GetLocalPackageVersions(GetLocalPackageVersionsRequest req) => ServiceCenter.LocalPackageService.GetVersions(req.PackageName, req.PageIndex, req.PageSize).To<PackageDto>().ToList();

        public virtual int GetLocalPackageCount(GetLocalPackageCountRequest req) => ServiceCenter.LocalPackageService.GetPackageCount(req.SearchPattern);

        public virtual int GetLocalPackageVersionCount(GetLocalPackageVersionCountRequest req) => ServiceCenter.LocalPackageService.GetPackageVersionCount(req.PackageName);

        public virtual string GetLocalPackageMaxVersion(GetLocalPackageMaxVersionRequest req) => ServiceCenter.LocalPackageService.GetPackageMaxVersion(req.Name);

        /// <summary>
        /// Import and delete push the heartbeat, so the monitors see the new package refresh key.
        /// </summary>
        public virtual string ImportLocalPackage(ImportLocalPackageRequest req)
        {
            // An uploaded File takes precedence; FilePath is used only when File is null.
            var id = req.File != null
                ? ServiceCenter.LocalPackageService.Import(req.Name, req.Version, req.File, req.Description, req.PublishBy, req.ReleaseLog)
                : ServiceCenter.LocalPackageService.Import(req.Name, req.Version, req.FilePath, req.Description, req.PublishBy, req.ReleaseLog);
            // The heartbeat runs only after a successful import; an exception from Import skips
            // it.
            MonitorHeartbeat();
            return id;
        }

        public virtual void DeleteLocalPackageVersion(DeleteLocalPackageVersionRequest req)
        {
            ServiceCenter.LocalPackageService.DeletePackageVersion(req.Id);
            MonitorHeartbeat();
        }
        #endregion

        #region Jobs
        /// <summary>
        /// The local package version asked for, by id or by name and version; one that does not
        /// exist starts nothing.
        /// </summary>
        [Authorize]
        public virtual string RunLocalPackage(RunLocalPackageRequest req)
        {
            // IdRequest wins when both forms are given; with neither, a null name and version are
            // passed to the lookup. A missing package throws before any job is made.
            var package = (req.IdRequest != null
                ? ServiceCenter.LocalPackageService.GetById(req.IdRequest.PackageVersionId)
                : ServiceCenter.LocalPackageService.GetByNameAndVersion(req.NameVersion?.PackageName, req.NameVersion?.PackageVersion))
                ?? throw new ArgumentException("package not found");
            // The request's RunAsAdmin overrides the package setting only when it has a value.
            // false runs a package marked IsRunAsAdminV2 without admin rights, and null takes the
            // package's flag.
            return AddJob(new InternalJob(req) { Source = JobSource.LocalDgs, PackageVersionId = package.Id, PackageName = package.Name, PackageVersion = package.Version, PackageType = package.Type, RunAsAdmin = req.RunAsAdmin ?? package.IsRunAsAdminV2 });
        }

        [Authorize]
        public virtual string RunLocalProject(RunProjectRequest req) => AddJob(new InternalJob(req) { Source = JobSource.ProjectFolder, WorkflowPath = req.ProjectPath });

        /// <summary>
        /// DgsPath becomes the job's PackageFilePath; unlike a local package, nothing is looked up
        /// before the job is queued.
        /// </summary>
        [Authorize]
        public virtual string RunMarketplacePackage(RunMarketplacePackageRequest req) => AddJob(new InternalJob(req)
        {
            Source = JobSource.Marketplace,
            PackageId = req.PackageId,
            PackageName = req.PackageName,
            PackageVersion = req.PackageVersion,
            PackageFilePath = req.DgsPath,
            IsNeedLogBack = req.IsNeedLogBack
        });

        /// <summary>
        /// The job downloads the console's package when it starts.
        /// </summary>
        [Authorize(true)]
        public virtual string RunConsolePackage(RunConsolePackageRequest req) => AddJob(new InternalJob(req)
        {
            Source = JobSource.OnlineDgs,
            PackageId = req.PackageId,
            PackageVersionId = req.PackageVersionId,
            PackageName = req.PackageName,
            PackageVersion = req.PackageVersion,
            IsNeedLogBack = req.IsNeedLogBack
        });

        /// <summary>
        /// A run the console triggers is its run instance: the job takes the instance's id and the
        /// console job's, downloads the console's package when it starts, carries the run's custom
        /// properties and video report mode, and sends its logs back.
        /// </summary>
        [Authorize(true)]
        public virtual string RunConsoleJob(RunConsoleJobRequest req) => AddJob(new InternalJob(req)
        {
            JobId = req.ConsoleRunInstanceId,
            SourceJobId = req.ConsoleJobId,
            Source = JobSource.Console,
            TriggeredType = JobTriggeredType.Console,
            ExecuteWindowsUserName = req.ExecuteUserName,
            WorkflowName = req.WorkflowName,
            PackageId = req.PackageId,
            PackageVersionId = req.PackageVersionId,
            PackageVersion = req.PackageVersion,
            CustomProperties = req.CustomProperties,
            VideoReportMode = req.ReportMode,
            IsNeedLogBack = true
        });

        /// <summary>
        /// Runs a package file by path, with no lookup in the local store.
        /// </summary>
        [Authorize]
        public virtual string RunDgsFile(RunDgsFileRequest req) => AddJob(new InternalJob(req) { Source = JobSource.DgsFile, PackageFilePath = req.DgsPath });

        /// <summary>
        /// The id is read after Add, so it is whatever the job carries then, such as the console
        /// run instance id set by RunConsoleJob. This private helper is not intercepted; the
        /// Authorize attributes of its public callers do the checking.
        /// </summary>
        private string AddJob(InternalJob job)
        {
            ServiceCenter.JobService.Add(job);
            return job.JobId;
        }

        /// <summary>
        /// The user name is recorded as the one who aborted the job.
        /// </summary>
        public virtual void StopJob(StopJobRequest req) => ServiceCenter.JobService.Abort(req.JobId, abortBy: req.UserName);

        public virtual void PauseJob(PauseJobRequest req) => ServiceCenter.JobService.Pause(req.JobId);

        public virtual void ResumeJob(ResumeJobRequest req) => ServiceCenter.JobService.Resume(req.JobId);

        public virtual Task BatchCancelJobs(BatchCancelJobRequest req) => ServiceCenter.JobService.BatchCancel(req);

        /// <summary>
        /// Null when the job service has no job with that id.
        /// </summary>
        public virtual JobStatus? GetJobStatus(GetJobStatusRequest req) => ServiceCenter.JobService.Get(req.JobId, true)?.ExecutionState;

        public virtual JobOutputResult GetJobOutputResult(GetJobOutputResuleRequest req) => ServiceCenter.JobService.GetJobOutputResult(req.JobId);

        public virtual List<string> GetJobLogs(GetJobLogsRequest req) => ServiceCenter.JobService.GetJobLogs(req.JobId, req.MaxLineCount, req.SkipLineCount, req.LogType);

        /// <summary>
        /// A page of a job's log for the console: the lines of the log type after the offset (the
        /// number of lines of the pages before), read back into entries of the levels asked for.
        /// </summary>
        private JobLogQueryResultDto QueryJobLogs(JobLogQueryDto query)
        {
            var skip = int.TryParse(query.Offset, out var offset) ? offset : 0;
            // An unknown log type is passed on as null, and the entries built below are then
            // labelled System.
            var type = Enum.TryParse<LogType>(query.LogType, out var logType) ? logType : (LogType?)null;
            // A count of 0 or less asks for no line limit.
            var lines = ServiceCenter.JobService.GetJobLogs(query.RunInstanceId.ToString(), query.Count > 0 ? (int)query.Count : null, skip, type);
            // Each line is split at its first three spaces into date, time, [Level] and text. A
            // line like "<date> <time> [Error] timeout waiting" gives level Error and content
            // "timeout waiting". Lines with fewer parts or an unknown level are dropped. The
            // timestamp is parsed with the invariant culture, and a date it cannot read throws.
            var logs = lines.Select(line => line.Split(' ', 4)).Where(p => p.Length == 4 && Enum.TryParse<LogLevel>(p[2].Trim('[', ']'), out _)).Select(p => new JobLog
            {
                JobId = query.RunInstanceId.ToString(),
                Timestamp = DateTime.Parse(p[0] + " " + p[1], CultureInfo.InvariantCulture),
                Level = Enum.Parse<LogLevel>(p[2].Trim('[', ']')),
                Type = type ?? LogType.System,
                Content = p[3]
            });
            // NextOffset counts every raw line read, including dropped and level-filtered ones, so
            // the next page starts after them. Offset "100" with 50 lines read gives "150" even if
            // fewer entries are returned. Levels compare case-insensitively, and a null or empty
            // list keeps all of them.
            return new JobLogQueryResultDto
            {
                Entities = logs.Where(p => query.LogLevels?.Any() != true || query.LogLevels.Contains(p.Level.ToString(), StringComparer.OrdinalIgnoreCase)).ToList(),
                NextOffset = (skip + lines.Count).ToString()
            };
        }

        public virtual List<JobRecord> GetJobRecords(GetJobRecordsRequest req) => ServiceCenter.JobRecordService.Query(req);

        public virtual void ReportJobLog(ReportJobLogRequest req) => ServiceCenter.JobService.WriteJobLog(ServiceCenter.JobService.Get(req.JobId), req.Log);

        /// <summary>
        /// Blocks until the console report ends; without a console service nothing is sent.
        /// </summary>
        public virtual void ReportJobStart(ReportJobStartRequest req) => ServiceCenter.ConsoleCommunicationService?.ReportJobStart(ServiceCenter.JobService.Get(req.JobId)).Wait();

        /// <summary>
        /// A screenshot is logged as an Info entry whose content and screenshot path are both the
        /// file name.
        /// </summary>
        public virtual void ReportJobScreenshot(ReportJobScreenshotRequest req) => ServiceCenter.JobService.WriteJobLog(ServiceCenter.JobService.Get(req.JobId), new JobLog { Level = LogLevel.Info, Content = req.FileName, ScreenshotPath = req.FileName });

        public virtual void ReportJobStepResult(ReportJobStepResultRequest req) => ServiceCenter.JobService.ReportJobStepResult(req.JobId, req.StepResult);

        public virtual void ReportJobExecuteResult(ReportJobExecuteResultRequest req) => ServiceCenter.JobService.SetJobExecuteResult(req.JobId, req.OutputResult);

        public virtual void ReportExecutingStatus(ReportModel report) => ServiceCenter.JobService.ReportExecutingStatus(report);

        /// <summary>
        /// An executor still beating for a job that is gone or stopped is told again to end.
        /// </summary>
        public virtual void ExecutingHeartbeat(ExecutorHeartbeatRequest req)
        {
            // Only a missing or aborted job leads to a stop; a heartbeat for a live job gets no
            // reply.
            var job = ServiceCenter.JobService.Get(req.JobId);
            if (job == null || job.Abort)
            {
                _callerResolver().StopExecutor(req.ConnectionId);
            }
        }
        #endregion

        #region Task schedulers and shortcuts
        public virtual List<TaskScheduler> QueryTaskSchedulers() => ServiceCenter.SchedulerService.Query();

        public virtual Task<TaskScheduler> SaveTaskScheduler(TaskScheduler taskScheduler) => ServiceCenter.SchedulerService.Save(taskScheduler);

        public virtual TaskScheduler GetTaskScheduler(long id) => ServiceCenter.SchedulerService.Get(id);

        public virtual Task DeleteTaskScheduler(long id) => ServiceCenter.SchedulerService.Delete(id);

        /// <summary>
        /// The robot's task schedulers that will run and the console's, by next run time, from
        /// minTime on.
        /// </summary>
        public virtual async Task<List<GlobalTaskSchedulerModel>> QueryGlobalTaskSchedulers(DateTime? minTime)
        {
            // Without a console service only the local schedulers are listed.
            var console = ServiceCenter.ConsoleCommunicationService == null ? null : await ServiceCenter.ConsoleCommunicationService.QueryConsoleTaskScheduler(true);
            // Only the local schedulers are filtered for Enabled and a next run time; the
            // console's list is taken as returned. The minTime filter and the ascending sort cover
            // both, so with minTime 10:00 a local 09:00 entry is dropped and a console 11:00 entry
            // is kept.
            return QueryTaskSchedulers().Where(p => p.Enabled && p.NextRunTime != null).Select(p => p.ToGlobalModel())
                .Concat(console ?? new List<GlobalTaskSchedulerModel>())
                .Where(p => minTime == null || p.NextRunTime >= minTime).OrderBy(p => p.NextRunTime).ToList();
        }

        /// <summary>
        /// A task scheduler's job is queued only past the licence check, like any other run.
        /// </summary>
        [Authorize]
        public virtual string RunScheduledJob(BaseInternalJob job)
        {
            // Public and virtual so the scheduler's delegate goes through the interceptors;
            // otherwise the same as AddJob.
            ServiceCenter.JobService.Add(job);
            return job.JobId;
        }

        public virtual Task<Shortcut> SaveShortcutAsync(SaveShortcutRequest req) => ServiceCenter.ShortcutService.SaveAsync(req);

        public virtual Task<Shortcut> GetShortcutAsync(GetShortcutRequest req) => ServiceCenter.ShortcutService.GetAsync(req.Id);

        /// <summary>
        /// The check sits here because ShortcutService.ExecuteAsync queues its job directly,
        /// without going through RunScheduledJob or AddJob.
        /// </summary>
        [Authorize]
        public virtual Task<string> ExecuteShortcutAsync(ExecuteShortcutRequest req) => ServiceCenter.ShortcutService.ExecuteAsync(req);
        #endregion

        #region Licence, activation, console
        public virtual void Activate(ActivateRequest req) => ServiceCenter.ActivateService.Activate(req.ActivateModel);

        public virtual License GetLicense() => ServiceCenter.LicenseService.Info;

        /// <summary>
        /// What the monitor shows of the activation: its type, the licence and the console binding.
        /// </summary>
        public virtual ActivateInfo GetActivateInfo()
        {
            // A missing licence gives a null License in the result rather than an error.
            var license = GetLicense();
            return new ActivateInfo
            {
                IsBoundToConsole = ServiceCenter.ConsoleCommunicationService?.IsBound == true,
                ConsoleRobotName = ServiceCenter.ConsoleCommunicationService?.RobotName,
                IsLocalActivated = GetActivateType() == ActivateType.Local,
                ActivateType = GetActivateType(),
                License = license == null ? null : new Abstractions.Controller.Client.Dto.LicenseInfoDto { ActivateDate = license.ActivateTime, ExpireDate = license.ExpireTime, Raw = ServiceCenter.LicenseService.LicenseText },
                Sku = ServiceCenter.ActivateService?.Sku,
                BindConsoleConfig = ServiceCenter.ConsoleCommunicationService?.IsBound == true ? new BindConfigDto
                {
                    ConnectionString = ServiceCenter.ConsoleCommunicationService.ConnectionString,
                    ConsoleVersion = ServiceCenter.ConsoleCommunicationService.ConsoleVersion.Value,
                    RobotId = ServiceCenter.ConsoleCommunicationService.RobotId,
                    Properties = ServiceCenter.ConsoleCommunicationService.RobotConsoleProperties
                } : null
            };
        }

        /// <summary>
        /// Binds without activating, to the console version this build expects for the sku.
        /// </summary>
        public virtual void BindToConsole(BindToConsoleRequest req) => ServiceCenter.ConsoleCommunicationService.Bind(new BindRequest
        {
            BindKey = req.ConnectionString,
            Sku = req.Sku,
            Version = req.Sku == Sku.Community ? ConsoleVersionHelper.CommunityVersion : ConsoleVersionHelper.EnterpriseVersion,
            Properties = req.Properties
        });

        public virtual void UnbindToConsole() => ServiceCenter.ConsoleCommunicationService.Unbind();

        /// <summary>
        /// Only the id and name of each console package are passed on.
        /// </summary>
        public virtual List<PackageDto> GetConsolePackages(GetConsolePackagesRequest req) => ServiceCenter.ConsoleCommunicationService.GetPackages(req)
            .Select(p => new PackageDto { Id = p.Id, Name = p.Name }).ToList();

        public virtual List<ConsolePackageVersionDto> GetConsolePackageVersions(GetConsolePackageVersionsRequest req) => ServiceCenter.ConsoleCommunicationService.GetPackageVersions(req.Id)
            .Select(p => new ConsolePackageVersionDto { Id = p.Id, Version = p.Version, Remark = p.Remark }).ToList();

        /// <summary>
        /// An executor's call of the console API, sent to the bound console with the robot's token
        /// and, while a job of the console runs, the impersonation token of the user who started
        /// it; the answer is the console's.
        /// </summary>
        public virtual ConsoleAgentResultDto RequestConsoleAgent(ConsoleAgentRequest req)
        {
            var console = ServiceCenter.ConsoleCommunicationService;
            // Without a job service or a current job, the request is sent with the robot token
            // only.
            var job = ServiceCenter.JobService?.GetCurrentJob();
            // A current job with the TriggeredByUserId property gets a token acquired for that
            // job, which can carry an impersonation token; otherwise only the robot token is used.
            // Both calls block the calling thread.
            var token = job?.GetProperty(ConsoleConsts.CustomProperty.TriggeredByUserId) != null
                ? console.AcquireTokenForJob(job).GetAwaiter().GetResult()
                : new JobTokenModel { Token = console.GetRobotTokenAsync().GetAwaiter().GetResult() };
            // Keys and values are percent-escaped, and values are formatted with the invariant
            // culture: {page: 2, name: "a b"} gives "page=2&name=a%20b". A null value becomes an
            // empty string, as in "key=".
            var query = string.Join("&", (req.Queries ?? new Dictionary<string, object>()).Select(p => $"{Uri.EscapeDataString(p.Key)}={Uri.EscapeDataString(Convert.ToString(p.Value, CultureInfo.InvariantCulture))}"));
            // The method name is the enum name in upper case, so Post becomes POST. The URL is a
            // plain concatenation, so the slash between ApiBaseUrl and RouteUrl must come from one
            // of them.
            using var message = new HttpRequestMessage(new HttpMethod(req.RequestType.ToString().ToUpperInvariant()), console.ApiBaseUrl + req.RouteUrl + (query.Length == 0 ? "" : "?" + query));
            // TryAddWithoutValidation sends the token exactly as given, without parsing a scheme.
            message.Headers.TryAddWithoutValidation("authorization", token.Token);
            if (!string.IsNullOrWhiteSpace(token.ImpersonationToken?.Token))
            {
                message.Headers.Add("ImpersonationToken", token.ImpersonationToken.Token);
            }
            // Caller headers are added after the token headers. A content header such as
            // Content-Type is refused on request headers and dropped without error.
            foreach (var header in req.Headers ?? new Dictionary<string, string>())
            {
                message.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            // Files take precedence: when any are given, Parameters go into the form and Bodies is
            // ignored; without files, Parameters are unused.
            if (req.Files?.Count > 0)
            {
                // Files go as a multipart form, as the console takes an upload, with the parameters beside them.
                var form = new MultipartFormDataContent();
                foreach (var file in req.Files)
                {
                    // Each file is read from this machine's disk by path and sent under the field
                    // name "file" with its own file name.
                    form.Add(new StreamContent(File.OpenRead(file)), "file", Path.GetFileName(file));
                }
                foreach (var parameter in req.Parameters ?? new Dictionary<string, object>())
                {
                    form.Add(new StringContent(Convert.ToString(parameter.Value, CultureInfo.InvariantCulture)), parameter.Key);
                }
                message.Content = form;
            }
            else if (req.Bodies != null)
            {
                // Bodies is serialised to JSON with Newtonsoft.Json and sent as UTF-8
                // application/json.
                message.Content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(req.Bodies), System.Text.Encoding.UTF8, "application/json");
            }
            using var http = new HttpClient();
            // A non-success status does not throw; it yields IsSuccessful false with the reason
            // phrase, and the body is still returned.
            using var res = http.Send(message);
            // The body is kept both as raw bytes and as UTF-8 text, so binary answers remain
            // usable through RawBytes.
            var bytes = res.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
            return new ConsoleAgentResultDto { IsSuccessful = res.IsSuccessStatusCode, Data = System.Text.Encoding.UTF8.GetString(bytes), RawBytes = bytes, ErrorMessage = res.IsSuccessStatusCode ? null : res.ReasonPhrase };
        }

        /// <summary>
        /// Only the flag is returned; the download location comes from Upgrade.
        /// </summary>
        public virtual CheckVersionDto CheckVersion() => new CheckVersionDto { HasNewVersion = ServiceCenter.ConsoleCommunicationService.CheckVersion() };

        /// <summary>
        /// The service installs nothing itself: the monitor is told where the console serves the
        /// newest installer (OtherInfo), when the robot is bound.
        /// </summary>
        public virtual UpgradeDto Upgrade() => new UpgradeDto { OtherInfo = ServiceCenter.ConsoleCommunicationService?.GetNewVersionDownloadUrl() };
        #endregion
    }
}
