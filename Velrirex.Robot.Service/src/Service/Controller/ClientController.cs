/*
 * Links the monitor and executor processes, reached over the IPC proxy, to the robot service.
 * Start reads the ProxyServer and RobotProxyConfig settings, resolves the program paths into
 * GlobalConfig, builds the RobotServiceProxy and attaches one handler per proxy event before it
 * starts the proxy. Monitor handlers all begin with GetUser, which records the connection in
 * _monitors and supplies the identity for the request. Executor events go through Executor, which
 * acts only for connections found in _executors. GenerateCaller hands the same proxy and both
 * dictionaries to each ClientControllerCaller, so pushes to monitors and executors use the
 * connections this controller has recorded.
 */
using System.Collections.Concurrent;
using BraleVex.DataContract.Robot;
using BraleVex.DataContract.Robot.Enums;
using Microsoft.Extensions.Configuration;
using Velrirex.Robot.Common.Models;
using Velrirex.Robot.ConsoleAPI.Exceptions;
using Velrirex.Robot.Platform.Factory;
using Velrirex.Robot.Platform.IPCMigration;
using Velrirex.Robot.Platform.IPCMigration.Adapter;
using Velrirex.Robot.Platform.IPCMigration.Models;
using Velrirex.Robot.Platform.Interface.Models;
using Velrirex.Robot.Service.Abstractions.Controller.Client.Interface;
using Velrirex.Robot.Service.Abstractions.Model;
using Velrirex.Robot.Service.Abstractions.Service.Config.Dto;
using Velrirex.Robot.Service.Abstractions.Service.Dto;
using Velrirex.Robot.Service.Abstractions.Service.Interface;
using Velrirex.Robot.Service.Abstractions.Service.Scheduler.Dto;
using Velrirex.Robot.Service.Abstractions.Worker;
using Velrirex.Robot.Service.Abstractions.Worker.Job.Dto;
using Velrirex.Robot.Service.Abstractions.Entity;
using Velrirex.Robot.Service.Abstractions.CommonDto;
using Velrirex.Robot.Service.Abstractions.ConsoleProxy.Dto;
using Velrirex.Robot.Service.Abstractions.Worker.Console.Dto;
using Velrirex.Robot.Config;
using Velrirex.Robot.Service.Base;
using Velrirex.Robot.Service.Worker;
using ActivateRequest = BraleVex.DataContract.Robot.ActivateRequest;
using MonitorInitDto = BraleVex.DataContract.Robot.MonitorInitDto;
using MonitorInitRequest = BraleVex.DataContract.Robot.MonitorInitRequest;
using GetJobRecordsRequest = BraleVex.DataContract.Robot.GetJobRecordsRequest;
using GetJobStatusRequest = BraleVex.DataContract.Robot.GetJobStatusRequest;
using StopJobRequest = BraleVex.DataContract.Robot.StopJobRequest;
using PauseJobRequest = BraleVex.DataContract.Robot.PauseJobRequest;
using ResumeJobRequest = BraleVex.DataContract.Robot.ResumeJobRequest;
using DataContractJobSource = BraleVex.DataContract.Robot.Enums.JobSource;
using DataContractJobStatus = BraleVex.DataContract.Robot.Enums.JobStatus;
using JobStatus = Velrirex.Robot.Service.Abstractions.Model.JobStatus;
using GetLocalPackagesRequest = BraleVex.DataContract.Robot.GetLocalPackagesRequest;
using GetLocalPackageMaxVersionRequest = BraleVex.DataContract.Robot.GetLocalPackageMaxVersionRequest;
using DeleteLocalPackageVersionRequest = BraleVex.DataContract.Robot.DeleteLocalPackageVersionRequest;
using GetConsolePackagesRequest = BraleVex.DataContract.Robot.GetConsolePackagesRequest;
using GetConsolePackageVersionsRequest = BraleVex.DataContract.Robot.GetConsolePackageVersionsRequest;

namespace Velrirex.Robot.Service.Controller
{
    /// <summary>
    /// Serves the monitor over net.tcp (the IPC part's RobotServiceProxy on the address of the ProxyServer
    /// setting) and hands its calls to the robot service. The monitor runs as the user this service
    /// runs as; each monitor connection is kept under that user so that the user's caller can push
    /// to it. Each executor connection is kept under the user whose job it runs, so that what it
    /// reports reaches that user's worker; a connection this controller did not start is ignored.
    /// </summary>
    public class ClientController : IClientController<UserWorker>
    {
        private readonly IConfiguration _configuration;
        /// <summary>
        /// Monitor connection id to the user it was recorded for. GetUser writes an entry on every
        /// monitor call, overwriting any earlier one for the same id; the dictionary is concurrent
        /// because it is written from event handlers and shared with every caller.
        /// </summary>
        private readonly ConcurrentDictionary<string, UserContext> _monitors = new();
        /// <summary>
        /// Executor connection id to the user whose job it runs. This class only reads it, in
        /// Executor; it is handed to each caller made by GenerateCaller.
        /// </summary>
        private readonly ConcurrentDictionary<string, UserContext> _executors = new();
        /// <summary>
        /// Built in Start; null before Start runs, so GenerateCaller would pass a null proxy then.
        /// </summary>
        private IRobotServiceProxy _proxy;
        /// <summary>
        /// Set in Start; every handler reaches the robot service through it.
        /// </summary>
        private IRobotService<UserWorker> _robotService;

        public ClientController(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        public void Start(IRobotService<UserWorker> robotService)
        {
            _robotService = robotService;
            var proxyServer = new ProxyServer();
            // Bind fills the object from the configuration section named after its type; keys the
            // section lacks keep the object's defaults.
            _configuration.GetSection(nameof(ProxyServer)).Bind(proxyServer);
            var proxyConfig = new RobotProxyConfig();
            _configuration.GetSection(nameof(RobotProxyConfig)).Bind(proxyConfig);
            // Programs named by a relative path are found beside the service.
            proxyConfig.ExecutorPath = GlobalConfig.ExecutorPath = Path.Combine(AppContext.BaseDirectory, proxyConfig.ExecutorPath ?? Common.Consts.ExecutorExecutionFileName);
            // Path.Combine returns its second part unchanged when that part is rooted, so an
            // absolute AgentPath setting is used as is, and a relative one such as "agent" becomes
            // a path under AppContext.BaseDirectory.
            GlobalConfig.AgentPath = Path.Combine(AppContext.BaseDirectory, _configuration["AgentPath"] ?? Common.Consts.AgentExecutionFileName);
            // FfmpegPath is not combined with the service folder, and stays null when the setting
            // is absent.
            GlobalConfig.FfmpegPath = _configuration["FfmpegPath"];
            // The proxy and its WCF net.tcp adapter are built on the same ProxyServer settings;
            // proxyConfig now carries the resolved executor path.
            _proxy = new RobotServiceProxy(proxyServer, new WcfNetTcpServerAdapter(proxyServer), proxyConfig);

            // The handlers below are attached before _proxy.Start at the end, so they are in place
            // when the proxy begins serving.
            _proxy.OnMonitorInitV3Event += MonitorInitV3;
            _proxy.OnRequestMonitorInfosEvent += RequestMonitorInfos;
            _proxy.OnSaveConfigurationEvent += SaveConfiguration;
            _proxy.OnAddWindowsUserEvent += AddWindowsUser;
            _proxy.OnDelWindowsUserEvent += DelWindowsUser;
            _proxy.OnSendTelemetryLogEvent += SendTelemetryLog;
            _proxy.OnRunJobV2Event += RunJobV2;
            _proxy.OnGetJobStatusEvent += GetJobStatus;
            _proxy.OnGetJobRecordsEvent += GetJobRecords;
            _proxy.OnStopJobEvent += StopJob;
            _proxy.OnPauseJobEvent += PauseJob;
            _proxy.OnResumeJobEvent += ResumeJob;
            _proxy.OnProxyBatchCancelJobsEvent += ProxyBatchCancelJobs;

            // On connect and on each log line, the connection id itself is sent as the JobId; the
            // heartbeat further down instead carries a separate job id together with the
            // connection id.
            _proxy.ClientConnectedSucceedEvent += id => Executor(id, user => _robotService.ReportJobStart(new ReportJobStartRequest(user) { JobId = id }));
            _proxy.LogReceivedEvent += (id, log) => Executor(id, user => _robotService.ReportJobLog(new ReportJobLogRequest(user) { JobId = id, Log = log.To<JobLog>() }));
            // Status reports run inside the user's worker through ProcessRequest. The request's
            // second argument, which monitor handlers fill with the uid, is null here because
            // _executors yields only the user name.
            _proxy.ReportReceivedEvent += (id, report) => Executor(id, user => _robotService.ProcessRequest(new UserRequestBase(user, null), w =>
            {
                // The report's JobId is overwritten with the connection id before the worker sees
                // it.
                var model = report.To<ReportModel>();
                model.JobId = id;
                w.ReportExecutingStatus(model);
            }));
            // Step results are converted to JobStepResultDto and handled by the user's worker,
            // with the same request object passed both to ProcessRequest and to the worker call.
            _proxy.UpdateStepResultEvent += (id, result) => Executor(id, user =>
            {
                var req = new ReportJobStepResultRequest(user) { JobId = id, StepResult = result.To<JobStepResultDto>() };
                _robotService.ProcessRequest(req, w => w.ReportJobStepResult(req));
            });
            // The screenshot file name is passed as received, with the connection id as the job
            // id.
            _proxy.OnScreenshotReceivedEvent += (id, fileName) => Executor(id, user => _robotService.ReportJobScreenshot(new ReportJobScreenshotRequest(user, null, id, fileName)));
            _proxy.OnSendWorkflowResultEvent += (id, result) => Executor(id, user =>
            {
                // The workflow result is converted to JobExecuteResult and handled by the user's
                // worker.
                var req = new ReportJobExecuteResultRequest(user, null, id, result.To<JobExecuteResult>());
                _robotService.ProcessRequest(req, w => w.ReportJobExecuteResult(req));
            });
            // Unlike the other executor events, the heartbeat's job id comes from the event and
            // the connection id is kept as ConnectionId.
            _proxy.OnExecutingHeartbeatEvent += (id, jobId) => Executor(id, user =>
            {
                var req = new ExecutorHeartbeatRequest(user) { JobId = jobId, ConnectionId = id };
                _robotService.ProcessRequest(req, w => w.ExecutingHeartbeat(req));
            });
            _proxy.OnGetLocalPackagesV2Event += GetLocalPackagesV2;
            _proxy.OnGetLocalPackageCountEvent += GetLocalPackageCount;
            _proxy.OnGetLocalPackageMaxVersionEvent += GetLocalPackageMaxVersion;
            _proxy.OnImportLocalPackageEvent += ImportLocalPackage;
            _proxy.OnDeleteLocalPackageVersionEvent += DeleteLocalPackageVersion;
            _proxy.OnActivateV2Event += ActivateV2;
            _proxy.OnSaveTaskSchedulerEvent += SaveTaskScheduler;
            _proxy.OnQueryTaskSchedulerEvent += QueryTaskScheduler;
            _proxy.OnGetTaskSchedulerEvent += GetTaskScheduler;
            _proxy.OnDeleteTaskSchedulerEvent += DeleteTaskScheduler;
            _proxy.OnSaveShortcutAsyncEvent += SaveShortcutAsync;
            _proxy.OnGetShortcutAsyncEvent += GetShortcutAsync;
            _proxy.OnExecuteShortcutAsyncEvent += ExecuteShortcutAsync;
            _proxy.OnBindV2Event += BindV2;
            _proxy.OnUnbindV2Event += UnbindV2;
            _proxy.OnGetConsolePackagesEvent += GetConsolePackages;
            _proxy.OnGetConsolePackageVersionsEvent += GetConsolePackageVersions;
            _proxy.OnProxyConsoleLoginAsyncEvent += ProxyConsoleLoginAsync;
            _proxy.OnProxyConsoleThirdLoginEvent += ProxyConsoleThirdLogin;
            _proxy.OnProxyQueryConsoleDataAsyncEvent += ProxyQueryConsoleDataAsync;
            _proxy.OnProxySendConsoleOperationEvent += ProxySendConsoleOperation;
            _proxy.OnProxyConsoleLogoutAsyncEvent += ProxyConsoleLogoutAsync;
            _proxy.OnProxyRefreshConsoleUserInfoAsyncEvent += ProxyRefreshConsoleUserInfoAsync;
            _proxy.OnProxyQueryGlobalTaskSchedulerEvent += ProxyQueryGlobalTaskScheduler;
            _proxy.OnCheckVersionV2Event += CheckVersionV2;
            _proxy.OnUpgradeEvent += Upgrade;
            // This event returns a value to the executor; RequestConsoleAgent fills it from the
            // user's worker.
            _proxy.RequestConsoleAgentEvent += RequestConsoleAgent;
            // Serving begins only after every handler above is attached.
            _proxy.Start();
        }

        /// <summary>
        /// Each caller gets the same dictionary objects and proxy, not copies, so connections
        /// recorded by this controller are the ones the caller pushes to.
        /// </summary>
        public IClientControllerCaller GenerateCaller(UserContext context) => new ClientControllerCaller(context, _proxy, _monitors, _executors);

        /// <summary>
        /// Looks the connection up in _executors and calls report with that user's Windows name;
        /// for an unknown connection report is not called, so a handler that sets a value through
        /// it keeps its default.
        /// </summary>
        private void Executor(string connectionId, Action<string> report)
        {
            if (_executors.TryGetValue(connectionId, out var user))
            {
                report(user.WindowsUserName);
            }
        }

        /// <summary>
        /// Every monitor handler starts here. The user is whatever UserManager.GetCurrent returns,
        /// not anything from the request, and the connection is recorded in _monitors on each call,
        /// so a monitor is registered by whichever call it makes first, not only by init.
        /// </summary>
        private UserSystemIdentityModel GetUser(string connectionId)
        {
            var user = PlatformFactory.UserManager.GetCurrent();
            _monitors[connectionId] = new UserContext(user.UserName);
            return user;
        }

        /// <summary>
        /// The request's fields are not read; the answer is built from the user's MonitorInit
        /// result.
        /// </summary>
        private Task<BaseResponse<MonitorInitDto>> MonitorInitV3(string connectionId, MonitorInitRequest req)
        {
            var user = GetUser(connectionId);
            // MonitorInit gets both the user name and the uid; the culture is taken from the
            // returned user config.
            var dto = _robotService.MonitorInit(new Abstractions.Service.Dto.MonitorInitRequest(user.UserName, user.Uid));
            return Task.FromResult(new BaseResponse<MonitorInitDto>(new MonitorInitDto
            {
                Config = dto.UserConfig.ToDto(),
                MachineCode = dto.MachineCode,
                RobotVersion = dto.RobotVersion,
                Culture = dto.UserConfig?.CULTURE_NAME
            }));
        }

        /// <summary>
        /// Answers by pushes to the asking monitor: robot name, version, machine code, its user's
        /// config and activation type, then the heartbeat data.
        /// </summary>
        private void RequestMonitorInfos(string connectionId, GetMonitorInfoRequest req)
        {
            var user = GetUser(connectionId);
            var info = _robotService.GetRobotInfo(new GetRobotInfoRequest(user.UserName));
            // The pushes go only to the asking connection, in this order: name, version, machine
            // code, config, activation type.
            _proxy.SetRobotName(connectionId, info.Name);
            _proxy.SetRobotVersion(connectionId, info.Version);
            _proxy.SendMachineCode(connectionId, _robotService.GetMachineCode(new GetMachineCodeRequest(user.UserName, user.Uid)));
            _proxy.SetRobotConfiguration(connectionId, _robotService.GetUserConfig(new GetUserConfigRequest(user.UserName, user.Uid)).ToDto());
            // ProcessRequest returns a task, and .Result blocks this handler until the worker
            // answers; the worker's activate type is cast to the contract's ActivateTypes.
            _proxy.SetActivateType(connectionId, (ActivateTypes)_robotService.ProcessRequest(new GetActivateTypeRequest(user.UserName, user.Uid), w => Task.FromResult(w.GetActivateType())).Result);
            // The heartbeat is sent last, after every push above.
            _robotService.MonitorHeartbeat(new MonitorHeartbeatRequest(user.UserName, user.Uid));
        }

        private void SaveConfiguration(string connectionId, RobotConfigurationPerUserDto dto)
        {
            var user = GetUser(connectionId);
            // The config is converted with ToModel and saved for the user GetUser returns.
            _robotService.SaveUserConfig(new SaveUserConfigRequest(user.UserName, user.Uid) { Config = dto.Config.ToModel() });
        }

        private void AddWindowsUser(string connectionId, UserDto user)
        {
            var caller = GetUser(connectionId);
            // caller is the service's user making the change; user is the Windows user to add,
            // converted to WindowsUser.
            _robotService.AddWindowsUser(new AddWindowsUserRequest(caller.UserName, caller.Uid, user.To<WindowsUser>()));
        }

        private void DelWindowsUser(string connectionId, string userName)
        {
            var caller = GetUser(connectionId);
            // userName names the Windows user to delete; the identity of the request is the
            // service's user.
            _robotService.DelWindowsUser(new DelWindowsUserRequest(caller.UserName, caller.Uid, userName));
        }

        private void SendTelemetryLog(string connectionId, TelemetryLogDto log)
        {
            var user = GetUser(connectionId);
            // The telemetry type is passed as its enum name string, and the data as given.
            var req = new SendTelemetryLogRequest(user.UserName, user.Uid) { Types = log.Type.ToString(), OuterData = log.Data };
            _robotService.ProcessRequest(req, w => w.SendTelemetryLog(req));
        }

        /// <summary>
        /// A refused run answers its error code and message.
        /// </summary>
        private Task<BaseResponse<RunJobDto>> RunJobV2(string connectionId, RunJobRequest req)
        {
            // A WorkerException answers its numeric error code and message; any other exception
            // answers only its message. The returned task is already complete, since RunJob runs
            // synchronously.
            var user = GetUser(connectionId);
            var res = new BaseResponse<RunJobDto>();
            try
            {
                res.Result = new RunJobDto { JobId = RunJob(user, req) };
            }
            catch (WorkerException ex)
            {
                res.Failed((int)ex.ErrorCode, ex.Message);
            }
            catch (Exception ex)
            {
                res.Failed(ex.Message);
            }
            return Task.FromResult(res);
        }

        /// <summary>
        /// Runs what the source names: a local package by version id (or name and version), a
        /// project folder or a .dgs file at ProjectPath, a marketplace package saved at ProjectPath,
        /// or a console package.
        /// </summary>
        private string RunJob(UserSystemIdentityModel user, RunJobRequest req)
        {
            // Option is converted once; With copies the shared run settings onto whichever request
            // the source picks, so every source gets the same trigger, argument, recording, admin,
            // timeout, screenshot and session options.
            var options = req.Option?.To<RunJobOptions>();
            T With<T>(T run) where T : BaseRunJobRequest
            {
                // Runs started through this path are marked as triggered by the monitor.
                run.TriggeredBy = Common.Enums.JobTriggeredType.Monitor;
                run.Arguments = options?.Arguments;
                // == true turns a missing option into false; e.g. with no VideoRecordOption,
                // EnableRecordVideo is false and VideoRecordType is the enum's default.
                run.EnableRecordVideo = options?.VideoRecordOption?.EnableRecord == true;
                run.VideoRecordType = options?.VideoRecordOption?.RecordType ?? default;
                run.RunAsAdmin = options?.RunAsAdmin;
                run.Timeout = options?.Timeout;
                run.IsNeedScreenshot = options?.IsNeedScreenshot == true;
                run.RunInLocalRdpSession = options?.RunInLocalRdpSession == true;
                // LocalRdpSessionId comes from the unconverted Option, and is 0 when Option is
                // null.
                run.LocalRdpSessionId = req.Option?.LocalRdpSessionId ?? 0;
                run.TargetSessionId = req.TargetSessionId;
                return run;
            }
            // LocalDgs leaves IdRequest null when VersionId is empty, so only the name and version
            // identify the package; NameVersion is always filled. ProjectPath serves as
            // ProjectPath, DgsPath for a .dgs file, and DgsPath for a marketplace package. Any
            // source not listed falls to RunConsolePackage.
            return req.Source switch
            {
                DataContractJobSource.LocalDgs => _robotService.RunLocalPackage(With(new RunLocalPackageRequest(user.UserName, user.Uid)
                {
                    IdRequest = string.IsNullOrEmpty(req.VersionId) ? null : new RunLocalPackageRequest.VersionIdRequest { PackageVersionId = req.VersionId },
                    NameVersion = new RunLocalPackageRequest.NameVersionRequest { PackageName = req.PackageName, PackageVersion = req.PackageVersion }
                })),
                DataContractJobSource.ProjectFolder => _robotService.RunLocalProject(With(new RunProjectRequest(user.UserName, user.Uid) { ProjectPath = req.ProjectPath })),
                DataContractJobSource.DgsFile => _robotService.RunDgsFile(With(new RunDgsFileRequest(user.UserName, user.Uid) { DgsPath = req.ProjectPath })),
                DataContractJobSource.Marketplace => _robotService.RunMarketplacePackage(With(new RunMarketplacePackageRequest(user.UserName, user.Uid)
                {
                    PackageId = req.PackageId,
                    PackageName = req.PackageName,
                    PackageVersion = req.PackageVersion,
                    DgsPath = req.ProjectPath
                })),
                _ => _robotService.RunConsolePackage(With(new RunConsolePackageRequest(user.UserName, user.Uid)
                {
                    PackageId = req.PackageId,
                    PackageVersionId = req.VersionId,
                    PackageName = req.PackageName,
                    PackageVersion = req.PackageVersion
                }))
            };
        }

        private Task<BaseResponse<JobStatusDto>> GetJobStatus(string connectionId, GetJobStatusRequest req)
        {
            var user = GetUser(connectionId);
            // The request's JobId is passed on with the caller's identity.
            var status = _robotService.GetJobStatus(new Abstractions.Service.Dto.GetJobStatusRequest(user.UserName, user.Uid) { JobId = req.JobId });
            // A null status answers a response with a null result rather than a failed one;
            // otherwise the status is cast to the contract's JobStatus by value.
            return Task.FromResult(new BaseResponse<JobStatusDto>(status == null ? null : new JobStatusDto { Status = (DataContractJobStatus)status }));
        }

        private BaseResponse<List<JobRecordDto>> GetJobRecords(string connectionId, GetJobRecordsRequest req)
        {
            var user = GetUser(connectionId);
            // Each list filter stays null when the request has none; enum filters are cast item by
            // item between the contract and service enums, so the two enums must keep the same
            // numbers for the filters to match.
            var records = _robotService.GetJobRecords(new Abstractions.Service.Dto.GetJobRecordsRequest(user.UserName, user.Uid)
            {
                JobId = req.JobId,
                Count = req.Count,
                MaxId = req.MaxId,
                Statuses = req.Statuses?.Select(p => (JobStatus)p).ToList(),
                StatusExcluded = req.StatusExcluded?.Select(p => (JobStatus)p).ToList(),
                OrderByField = req.OrderByField,
                OrderByDescending = req.OrderByDescending,
                JobSources = req.JobSources?.Select(p => (Abstractions.Model.JobSource)p).ToList(),
                WorkflowName = req.WorkflowName,
                Status = (JobStatus)req.Status,
                StartDateTime = req.StartDateTime,
                EndDateTime = req.EndDateTime,
                PackageId = req.PackageId,
                PackageVersionId = req.PackageVersionId
            });
            // Each record is converted to JobRecordDto; the list may be empty.
            return new BaseResponse<List<JobRecordDto>>(records.To<JobRecordDto>().ToList());
        }

        private void StopJob(string connectionId, StopJobRequest req)
        {
            var user = GetUser(connectionId);
            // The request's own UserName is passed on as given, next to the identity of the
            // service's user.
            _robotService.StopJob(new Abstractions.Service.Dto.StopJobRequest(user.UserName, user.Uid) { JobId = req.JobId, UserName = req.UserName });
        }

        private void PauseJob(string connectionId, PauseJobRequest req)
        {
            var user = GetUser(connectionId);
            _robotService.PauseJob(new Abstractions.Service.Dto.PauseJobRequest(user.UserName, user.Uid) { JobId = req.JobId });
        }

        private void ResumeJob(string connectionId, ResumeJobRequest req)
        {
            var user = GetUser(connectionId);
            _robotService.ResumeJob(new Abstractions.Service.Dto.ResumeJobRequest(user.UserName, user.Uid) { JobId = req.JobId });
        }

        private async Task<BaseResponse<ProxyBatchCancelJobsResult>> ProxyBatchCancelJobs(string connectionId, ProxyBatchCancelJobsRequest req)
        {
            var user = GetUser(connectionId);
            // A null Status list stays null in the cancel request.
            var cancel = new BatchCancelJobRequest(user.UserName, user.Uid) { Status = req.Status?.Select(p => (JobStatus)p).ToList() };
            // The worker's batch cancel is awaited; an exception from it is not caught here.
            await _robotService.ProcessRequest(cancel, w => w.BatchCancelJobs(cancel));
            // The answer carries an empty ProxyBatchCancelJobsResult whatever was cancelled.
            return new BaseResponse<ProxyBatchCancelJobsResult>(new ProxyBatchCancelJobsResult());
        }

        /// <summary>
        /// Each package (named by its name) with all its versions, newest upload first.
        /// </summary>
        private BaseResponse<List<WorkflowPackageDto>> GetLocalPackagesV2(string connectionId, GetLocalPackagesRequest req)
        {
            var user = GetUser(connectionId);
            // The search key is passed as the search pattern.
            var packages = _robotService.GetLocalPackages(new Abstractions.Service.Dto.GetLocalPackagesRequest(user.UserName, user.Uid) { SearchPattern = req.SearchKey });
            // Versions are fetched by one query per package, page 1 with size int.MaxValue so a
            // single page holds them all; the package's Id and Name are both its name, and each
            // version's Description becomes Remark.
            return new BaseResponse<List<WorkflowPackageDto>>(packages.Select(p => new WorkflowPackageDto
            {
                Id = p.Name,
                Name = p.Name,
                Versions = _robotService.GetLocalPackageVersions(new GetLocalPackageVersionsRequest(user.UserName, user.Uid) { PackageName = p.Name, PageIndex = 1, PageSize = int.MaxValue })
                    .Select(v => new WorkflowPackageVersionDto { Id = v.Id, Version = v.Version, Remark = v.Description, Parameters = v.Parameters, IsRunAsAdmin = v.IsRunAsAdmin, Type = (int)v.Type }).ToList()
            }).ToList());
        }

        private BaseResponse<int> GetLocalPackageCount(string connectionId, GetLocalPackagesRequest req)
        {
            var user = GetUser(connectionId);
            // The count uses the same search key as the package list.
            return new BaseResponse<int>(_robotService.GetLocalPackageCount(new GetLocalPackageCountRequest(user.UserName, user.Uid) { SearchPattern = req.SearchKey }));
        }

        private BaseResponse<string> GetLocalPackageMaxVersion(string connectionId, GetLocalPackageMaxVersionRequest req)
        {
            var user = GetUser(connectionId);
            // The newest version is looked up by package name.
            return new BaseResponse<string>(_robotService.GetLocalPackageMaxVersion(new Abstractions.Service.Dto.GetLocalPackageMaxVersionRequest(user.UserName, user.Uid) { Name = req.Name }));
        }

        private BaseResponse ImportLocalPackage(string connectionId, ImportPackageRequest req)
        {
            var user = GetUser(connectionId);
            // PublishBy is the service user's name; the file content and its path are both passed
            // as given.
            _robotService.ImportLocalPackage(new ImportLocalPackageRequest(user.UserName, user.Uid)
            {
                Name = req.Name,
                Version = req.Version,
                Description = req.Description,
                File = req.DgsFile,
                FilePath = req.DgsFilePath,
                PublishBy = user.UserName
            });
            // Import errors are not caught here, so they are not turned into a failed response.
            return new BaseResponse();
        }

        private BaseResponse DeleteLocalPackageVersion(string connectionId, DeleteLocalPackageVersionRequest req)
        {
            var user = GetUser(connectionId);
            _robotService.DeleteLocalPackageVersion(new Abstractions.Service.Dto.DeleteLocalPackageVersionRequest(user.UserName, user.Uid) { Id = req.Id });
            // The version is deleted by its id; errors are not caught here.
            return new BaseResponse();
        }

        /// <summary>
        /// Activates the robot for the asking monitor's user; a refused activation answers its error.
        /// Either way the activation info then goes to the user's monitors, and the licence, the
        /// activation type and the finish notice to the asking one.
        /// </summary>
        private BaseResponse ActivateV2(string connectionId, ActivateRequest req)
        {
            // Only a WorkerException becomes a failed response; any other exception leaves the
            // method before any push is sent.
            var user = GetUser(connectionId);
            var response = new BaseResponse();
            try
            {
                // The contract's activate type is cast to the service's ActivateType by value; the
                // other fields and Properties pass through as given.
                var model = new ActivateRequestModel(user.Uid, req.License, req.ConnectionString, req.ConsoleVersion, (Common.Enums.ActivateType)req.ActivateType, req.Sku) { Properties = req.Properties };
                _robotService.Activate(new Abstractions.Service.Dto.ActivateRequest(user.UserName, model));
            }
            catch (WorkerException ex)
            {
                response.Failed((int)ex.ErrorCode, ex.Message);
            }
            // The info is read after the attempt, so the pushes show the state that resulted
            // whether activation succeeded or not; .Result blocks until the worker answers.
            var info = _robotService.ProcessRequest(new GetLocalLicenseInfoRequest(user.UserName, user.Uid), w => Task.FromResult(w.GetActivateInfo())).Result;
            GenerateCaller(new UserContext(user.UserName)).SendActivateResult(info);
            _proxy.SetLicenseInfo(connectionId, info.License?.To<LicenseInfoDto>());
            _proxy.SetActivateType(connectionId, (ActivateTypes)info.ActivateType);
            // The finish notice comes last, after the licence and activation type have been set on
            // the connection.
            _proxy.NoticeActivateFinish(connectionId);
            return response;
        }

        private async Task<BaseResponse> SaveTaskScheduler(string connectionId, SaveTaskSchedulerRequest req)
        {
            var user = GetUser(connectionId);
            // The model is converted with ToModel and saved inside the user's worker; the answer
            // is empty.
            await _robotService.ProcessRequest(new UserRequestBase(user.UserName, user.Uid), w => w.SaveTaskScheduler(req.Model.ToModel()));
            return new BaseResponse();
        }

        private async Task<BaseResponse<List<TaskSchedulerDto>>> QueryTaskScheduler(string connectionId, QueryTaskSchedulerRequest req)
        {
            var user = GetUser(connectionId);
            // The request's fields are not read; every scheduler the worker returns is converted
            // to a dto.
            var tasks = await _robotService.ProcessRequest(new UserRequestBase(user.UserName, user.Uid), w => Task.FromResult(w.QueryTaskSchedulers()));
            return new BaseResponse<List<TaskSchedulerDto>>(tasks.Select(p => p.ToDto()).ToList());
        }

        private async Task<BaseResponse<TaskSchedulerDto>> GetTaskScheduler(string connectionId, GetTaskSchedulerRequest req)
        {
            var user = GetUser(connectionId);
            // The worker looks the scheduler up by req.Id.
            var task = await _robotService.ProcessRequest(new UserRequestBase(user.UserName, user.Uid), w => Task.FromResult(w.GetTaskScheduler(req.Id)));
            return new BaseResponse<TaskSchedulerDto>(task.ToDto());
        }

        private async Task<BaseResponse> DeleteTaskScheduler(string connectionId, DeleteTaskSchedulerRequest req)
        {
            var user = GetUser(connectionId);
            // The deletion is awaited inside the user's worker; the answer is empty.
            await _robotService.ProcessRequest(new UserRequestBase(user.UserName, user.Uid), w => w.DeleteTaskScheduler(req.Id));
            return new BaseResponse();
        }

        private async Task<BaseResponse<List<GlobalTaskSchedulerDto>>> ProxyQueryGlobalTaskScheduler(string connectionId, ProxyQueryGlobalTaskSchedulerRequest req)
        {
            var user = GetUser(connectionId);
            // req.MinTime is passed to the worker as given.
            var tasks = await _robotService.ProcessRequest(new UserRequestBase(user.UserName, user.Uid), w => w.QueryGlobalTaskSchedulers(req.MinTime));
            return new BaseResponse<List<GlobalTaskSchedulerDto>>(tasks.To<GlobalTaskSchedulerDto>().ToList());
        }

        private async Task<BaseResponse<ProxyShortcutDto>> SaveShortcutAsync(string connectionId, ProxySaveShortcutRequest req)
        {
            var user = GetUser(connectionId);
            // PackageSource is cast by value between the contract and entity enums; RunOptions is
            // converted and stays null when the request has none.
            var shortcut = await _robotService.SaveShortcutAsync(new SaveShortcutRequest(user.UserName, user.Uid)
            {
                Id = req.Id,
                Name = req.Name,
                PackageId = req.PackageId,
                PackageName = req.PackageName,
                PackageVersionId = req.PackageVersionId,
                PackageVersion = req.PackageVersion,
                PackageSource = (Abstractions.Entity.PackageSource)req.PackageSource,
                RunOptions = req.RunOptions?.To<Abstractions.Entity.RunJobOptions>()
            });
            return new BaseResponse<ProxyShortcutDto>(shortcut.To<ProxyShortcutDto>());
        }

        private async Task<BaseResponse<ProxyShortcutDto>> GetShortcutAsync(string connectionId, ProxyGetShortcutRequest req)
        {
            var user = GetUser(connectionId);
            var shortcut = await _robotService.GetShortcutAsync(new GetShortcutRequest(user.UserName, user.Uid) { Id = req.Id });
            // A missing shortcut answers a response with a null result.
            return new BaseResponse<ProxyShortcutDto>(shortcut?.To<ProxyShortcutDto>());
        }

        /// <summary>
        /// Answers the id of the job queued; a run the worker refuses answers its error.
        /// </summary>
        private async Task<BaseResponse<RunJobDto>> ExecuteShortcutAsync(string connectionId, ProxyExecuteShortcutRequest req)
        {
            var user = GetUser(connectionId);
            var response = new BaseResponse<RunJobDto>();
            try
            {
                // PipSessionId and TargetSessionId pass through unchanged; exceptions other than
                // WorkerException are not caught here.
                var jobId = await _robotService.ExecuteShortcutAsync(new ExecuteShortcutRequest(user.UserName, user.Uid) { Id = req.Id, PipSessionId = req.PipSessionId, TargetSessionId = req.TargetSessionId });
                response = new BaseResponse<RunJobDto>(new RunJobDto { JobId = jobId });
            }
            catch (WorkerException ex)
            {
                response.Failed((int)ex.ErrorCode, ex.Message);
            }
            return response;
        }

        /// <summary>
        /// Binds the asking monitor's user to the console of the connection string, without
        /// activating; a refused bind answers its error. Either way the bind config then goes to the
        /// asking monitor and the bind state to the user's monitors.
        /// </summary>
        private BaseResponse BindV2(string connectionId, RobotBindConfigDto dto)
        {
            var user = GetUser(connectionId);
            var response = new BaseResponse();
            try
            {
                // The dto's Guid becomes RobotId and its ConsoleUrl becomes ConsoleApiUrl;
                // Properties pass through.
                _robotService.BindToConsole(new BindToConsoleRequest(user.UserName, user.Uid) { ConsoleApiUrl = dto.ConsoleUrl, RobotId = dto.Guid, ConnectionString = dto.ConnectionString, Properties = dto.Properties });
            }
            catch (WorkerException ex)
            {
                response.Failed((int)ex.ErrorCode, ex.Message);
            }
            // The info is read after the attempt, so the pushed config reflects the result; a null
            // BindConsoleConfig pushes null.
            var info = _robotService.ProcessRequest(new GetLocalLicenseInfoRequest(user.UserName, user.Uid), w => Task.FromResult(w.GetActivateInfo())).Result;
            _proxy.SetRobotBindConfig(connectionId, info.BindConsoleConfig?.To<RobotBindConfigDto>());
            // A monitor heartbeat follows the bind, as RequestMonitorInfos also ends with one.
            _robotService.MonitorHeartbeat(new MonitorHeartbeatRequest(user.UserName, user.Uid));
            return response;
        }

        /// <summary>
        /// The user's monitors hear of the unbinding from the worker.
        /// </summary>
        private BaseResponse UnbindV2(string connectionId)
        {
            var user = GetUser(connectionId);
            // Errors from the unbind are not caught here.
            _robotService.UnbindToConsole(new UnbindToConsoleRequest(user.UserName, user.Uid));
            return new BaseResponse();
        }

        private Task<BaseResponse<List<WorkflowPackageDto>>> GetConsolePackages(string connectionId, GetConsolePackagesRequest req)
        {
            var user = GetUser(connectionId);
            var packages = _robotService.GetConsolePackages(new Abstractions.Service.Dto.GetConsolePackagesRequest(user.UserName, user.Uid) { SearchKey = req.SearchKey });
            // Only Id and Name are filled; Versions is left unset, as versions come through
            // GetConsolePackageVersions.
            return Task.FromResult(new BaseResponse<List<WorkflowPackageDto>>(packages.Select(p => new WorkflowPackageDto { Id = p.Id, Name = p.Name }).ToList()));
        }

        private Task<BaseResponse<List<WorkflowPackageVersionDto>>> GetConsolePackageVersions(string connectionId, GetConsolePackageVersionsRequest req)
        {
            var user = GetUser(connectionId);
            var versions = _robotService.GetConsolePackageVersions(new Abstractions.Service.Dto.GetConsolePackageVersionsRequest(user.UserName, user.Uid) { Id = req.Id });
            // Each version's Remark and Parameters are copied as given; the package is named by
            // req.Id.
            return Task.FromResult(new BaseResponse<List<WorkflowPackageVersionDto>>(versions.Select(p => new WorkflowPackageVersionDto { Id = p.Id, Version = p.Version, Remark = p.Remark, Parameters = p.Parameters }).ToList()));
        }

        /// <summary>
        /// Hands a console call of the asking monitor to its user's console link; a failed call
        /// answers its error, a console's error by the name of its ConsoleErrorCode.
        /// </summary>
        private async Task<T> ConsoleRelay<T>(string connectionId, Func<UserSystemIdentityModel, IConsoleCommunicationService, Task<T>> call) where T : BaseResponse, new()
        {
            // GetUser runs before the try, so its errors are not turned into a failed response.
            var user = GetUser(connectionId);
            try
            {
                // The call runs inside the user's worker and gets the user together with the
                // worker's console communication service.
                return await _robotService.ProcessRequest(new UserRequestBase(user.UserName, user.Uid), w => call(user, w.ServiceCenter.ConsoleCommunicationService));
            }
            catch (ConsoleException ex)
            {
                // A ConsoleException answers the name of its error code as the message; the result
                // of Failed is cast back to T.
                return (T)new T().Failed(ex.ErrorCode.ToString());
            }
            catch (Exception ex)
            {
                // Any other exception answers its message.
                return (T)new T().Failed(ex.Message);
            }
        }

        /// <summary>
        /// The console version the monitor names (V4 or 4); none means the one this build expects.
        /// </summary>
        private static Common.ConsoleVersion ConsoleVersion(string version) =>
            Enum.TryParse<Common.ConsoleVersion>(version, true, out var consoleVersion) ? consoleVersion : Common.ConsoleVersionHelper.EnterpriseVersion;

        /// <summary>
        /// Signs in at the console's SSO and API addresses the monitor gives; the user then goes to
        /// the user's monitors.
        /// </summary>
        private Task<BaseResponse> ProxyConsoleLoginAsync(string connectionId, ProxyConsoleLoginRequest req) => ConsoleRelay(connectionId, async (user, console) =>
        {
            // Password and SavePassword are both passed as given, along with the session id and
            // the parsed console version.
            await console.Login(new ConsoleLoginRequest(user.UserName, user.Uid)
            {
                ApiUrl = req.ApiUrl,
                AuthenticationUrl = req.AuthenticationUrl,
                Account = req.Account,
                Password = req.Password,
                SavePassword = req.SavePassword,
                Properties = req.Properties,
                ConsoleVersion = ConsoleVersion(req.ConsoleVersion),
                SessionId = req.SessionId
            });
            return new BaseResponse();
        });

        /// <summary>
        /// The handler returns a plain response, so the relay task is waited on with
        /// GetAwaiter().GetResult(), blocking until it finishes.
        /// </summary>
        private BaseResponse ProxyConsoleThirdLogin(string connectionId, ProxyConsoleThirdLoginRequest req) => ConsoleRelay(connectionId, (user, console) =>
        {
            // The login request carries no password; the LoginResponse carries the tokens from the
            // request and the password only when SavePassword is true.
            console.ThirdLogin(new ConsoleLoginRequest(user.UserName, user.Uid)
            {
                ApiUrl = req.ApiUrl,
                AuthenticationUrl = req.AuthenticationUrl,
                Account = req.Account,
                SavePassword = req.SavePassword,
                Properties = req.Properties,
                ConsoleVersion = ConsoleVersion(req.ConsoleVersion),
                SessionId = req.SessionId
            }, new LoginResponse
            {
                Account = req.Account,
                Password = req.SavePassword ? req.Password : null,
                Token = req.Token,
                RefreshToken = req.RefreshToken,
                TokenExpireIn = req.TokenExpireIn,
                TokenType = req.TokenType,
                Properties = req.Properties
            });
            return Task.FromResult(new BaseResponse());
        }).GetAwaiter().GetResult();

        private Task<BaseResponse<ProxyQueryConsoleDataDto>> ProxyQueryConsoleDataAsync(string connectionId, ProxyQueryConsoleDataRequest req) => ConsoleRelay(connectionId, async (user, console) =>
            new BaseResponse<ProxyQueryConsoleDataDto>(new ProxyQueryConsoleDataDto
            {
                JsonData = await console.QueryConsoleData(req.DataType, new QueryConsoleDataRequest { PageIndex = req.PageIndex, PageSize = req.PageSize, Properties = req.Properties }, req.SessionId)
            }));

        private Task<BaseResponse<ProxyConsoleOperationDto>> ProxySendConsoleOperation(string connectionId, ProxyConsoleOperationRequest req) => ConsoleRelay(connectionId, async (user, console) =>
            new BaseResponse<ProxyConsoleOperationDto>(new ProxyConsoleOperationDto
            {
                JsonData = await console.SendConsoleOperation(req.OperationType, new SendConsoleOperationRequest { OperationData = req.OperationData, Properties = req.Properties }, req.SessionId)
            }));

        private Task<BaseResponse> ProxyConsoleLogoutAsync(string connectionId, ProxyConsoleLogoutRequest req) => ConsoleRelay(connectionId, async (user, console) =>
        {
            // Logout reads nothing from the request.
            await console.Logout();
            return new BaseResponse();
        });

        /// <summary>
        /// The signed-in user gets a new token and goes to the user's monitors; with none signed
        /// in, the user signed in last goes to them.
        /// </summary>
        private Task<BaseResponse> ProxyRefreshConsoleUserInfoAsync(string connectionId, ProxyRefreshConsoleUserInfoRequest req) => ConsoleRelay(connectionId, async (user, console) =>
        {
            // A null ConsoleUser is the test for nobody being signed in.
            if (console.ConsoleUser != null)
            {
                await console.RefreshConsoleUser();
            }
            else
            {
                // GetLastUser is awaited before the push to the user's monitors.
                GenerateCaller(new UserContext(user.UserName)).SendLastConsoleUser(await console.GetLastUser());
            }
            return new BaseResponse();
        });

        private async Task<BaseResponse<BraleVex.DataContract.Robot.CheckVersionDto>> CheckVersionV2(string connectionId)
        {
            var user = GetUser(connectionId);
            // The version check is awaited and its result converted to the contract's
            // CheckVersionDto.
            var dto = await _robotService.CheckVersion(new CheckVersionRequest(user.UserName, user.Uid));
            return new BaseResponse<BraleVex.DataContract.Robot.CheckVersionDto>(dto.To<BraleVex.DataContract.Robot.CheckVersionDto>());
        }

        /// <summary>
        /// Answers by pushes to the asking monitor: where the console serves the newest installer,
        /// when it serves one, then the result.
        /// </summary>
        private void Upgrade(string connectionId, UpgradeRequestDto req)
        {
            var user = GetUser(connectionId);
            // UpgradeAsync is waited on with .Result, and the static SendUpgradeResult pushes to
            // this connection only.
            ClientControllerCaller.SendUpgradeResult(_proxy, connectionId, _robotService.UpgradeAsync(new UpgradeRequest(user.UserName, user.Uid)).Result);
        }

        /// <summary>
        /// An executor's console call is made by the worker of the user whose job it runs.
        /// </summary>
        private Velrirex.DataType.Console.ConsoleResult RequestConsoleAgent(string connectionId, Velrirex.DataType.Console.ConsoleRequest request)
        {
            // result stays null when the connection is not in _executors, so an unknown executor
            // gets null back.
            Velrirex.DataType.Console.ConsoleResult result = null;
            // RequestType and ActivityType are cast by value between the console data types and
            // the service enums; the other fields pass through as given, and the answer is
            // converted back to ConsoleResult.
            Executor(connectionId, user => result = _robotService.RequestConsoleAgent(new ConsoleAgentRequest(user, null)
            {
                RouteUrl = request.RouteUrl,
                RequestType = (ConsoleRequestType)request.RequestType,
                Headers = request.Headers,
                Bodies = request.Bodies,
                Parameters = request.Parameters,
                Files = request.Files,
                Extends = request.Extends,
                Queries = request.Queries,
                ActivityType = (ActivityType)request.ActivityType
            }).To<Velrirex.DataType.Console.ConsoleResult>());
            return result;
        }
    }
}
