/*
 * Holds one UserWorker per Windows user profile, keyed by UserContext, plus a default worker
 * outside that map, and routes every request to one of them through GetWorker. Start must run
 * first. It initialises the mapper and resolves the client controller, which the workers' caller
 * factories read later. It then builds the workers and starts the client and API controllers with
 * this instance. Each worker is a Castle class proxy wrapped by an exception interceptor and an
 * authorize interceptor. Workers whose robot data path is the same share one service center, and
 * only the worker that created that center starts it. Synchronous members run through Process,
 * which wraps the worker call and blocks on it.
 */
using System.Collections.Concurrent;
using Castle.DynamicProxy;
using Microsoft.Extensions.DependencyInjection;
using Velrirex.Robot.Common;
using Velrirex.Robot.Platform.Factory;
using Velrirex.Robot.Service.Abstractions.Controller.Api.Interface;
using Velrirex.Robot.Service.Abstractions.Controller.Client.Interface;
using Velrirex.Robot.Service.Abstractions.Entity;
using Velrirex.Robot.Service.Abstractions.Model;
using Velrirex.Robot.Service.Abstractions.Service.Config.Dto;
using Velrirex.Robot.Service.Abstractions.Service.Dto;
using Velrirex.Robot.Service.Abstractions.Service.Interface;
using Velrirex.Robot.Service.Abstractions.Service.Scheduler.Dto;
using Velrirex.Robot.Service.Abstractions.Worker;
using Velrirex.Robot.Service.Abstractions.Worker.Job.Dto;
using Velrirex.Robot.Service.Worker;
using Velrirex.Robot.Service.Worker.Interceptor;

namespace Velrirex.Robot.Service;

/// <summary>
/// The robot: one worker per Windows user plus a default worker, and the two controllers that
/// reach it. Every request is handed to the worker of the user it names.
/// </summary>
public class RobotService : IRobotService<UserWorker>
{
    /// <summary>
    /// A single static generator builds every worker proxy, so the proxy type it generates for
    /// UserWorker is cached and reused.
    /// </summary>
    private static readonly ProxyGenerator ProxyGenerator = new();
    private readonly IServiceProvider _serviceProvider;
    /// <summary>
    /// Keyed by the worker's UserContext. AddWindowsUser and DelWindowsUser look workers up with a
    /// UserContext built from a user name.
    /// </summary>
    private readonly ConcurrentDictionary<UserContext, UserWorker> _workers = new();
    /// <summary>
    /// Service centers keyed by robot data path. This is a plain Dictionary, so every access in
    /// CreateWorker goes through the lock.
    /// </summary>
    private readonly Dictionary<string, IServiceCenter> _centers = new();
    /// <summary>
    /// Set in Start. The caller factories built in CreateWorker read this field only when they are
    /// invoked.
    /// </summary>
    private IClientController<UserWorker> _clientController;
    /// <summary>
    /// Not stored in _workers, so GetWindowsUsers never lists it and DelWindowsUser cannot remove
    /// it.
    /// </summary>
    private UserWorker _defaultWorker;

    public RobotService(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    /// <summary>
    /// Creates one worker per user profile of this machine and the default worker, then starts the
    /// controllers.
    /// </summary>
    public void Start()
    {
        Base.Mapper.Init();
        // Resolved before any worker is created, because each worker's caller factory calls
        // GenerateCaller on this controller.
        _clientController = _serviceProvider.GetRequiredService<IClientController<UserWorker>>();
        foreach (var profile in PlatformFactory.SystemManager.GetAllProfilePath())
        {
            AddWorker(new WindowsUser { Name = profile.UserName });
        }
        // Uses the Uid of the current process user. If that user's data path already has a center,
        // the default worker shares it and is not started.
        _defaultWorker = CreateWorker(new WindowsUser { Name = Consts.DefaultUserWorkerName }, PlatformFactory.UserManager.GetCurrent().Uid);
        // The controllers start last, so requests only arrive once the workers exist.
        _clientController.Start(this);
        _serviceProvider.GetRequiredService<IApiController<UserWorker>>().Start(this);
    }

    /// <summary>
    /// One service center serves each robot data store and is started by the first worker of that
    /// store, so its schedules, daily jobs and console link run once and push to that user's
    /// monitors; a later worker of the same store (the default worker among them) shares it.
    /// </summary>
    private UserWorker CreateWorker(WindowsUser user, string sid)
    {
        var context = new UserContext(user.Name);
        var store = PlatformFactory.UserManager.GetRobotDataPath(sid);
        IServiceCenter center;
        bool isNew;
        // The lock makes the lookup and the insert atomic, so two workers of one store cannot both
        // create a center. The worker start happens outside the lock.
        lock (_centers)
        {
            if (isNew = !_centers.TryGetValue(store, out center))
            {
                _centers[store] = center = new ServiceCenter(sid, context, null);
            }
        }
        // The constructor arguments are passed positionally: context, user, center, a caller
        // factory bound to this context, and a factory for the current user names. Castle runs the
        // interceptors in the order given.
        var worker = (UserWorker)ProxyGenerator.CreateClassProxy(typeof(UserWorker),
            new object[] { context, user, center, (Func<IClientControllerCaller>)(() => _clientController.GenerateCaller(context)), (Func<List<string>>)(() => GetWindowsUsers().Select(p => p.Name).ToList()) },
            new ExceptionInterceptor().ToInterceptor(), new AuthorizeInterceptor());
        // For example, if two profiles map to the same data path, the first one's worker creates
        // the center and starts it. The second worker gets the same center and is not started.
        if (isNew)
        {
            worker.Start();
        }
        return worker;
    }

    private void AddWorker(WindowsUser user)
    {
        // The sid comes from the first profile whose user name matches case-insensitively. When no
        // profile matches, it stays null and is passed to CreateWorker as is.
        var sid = PlatformFactory.SystemManager.GetAllProfilePath().FirstOrDefault(p => string.Equals(p.UserName, user.Name, StringComparison.OrdinalIgnoreCase))?.Uid;
        var worker = CreateWorker(user, sid);
        // A worker already stored under the same context is replaced.
        _workers[worker.UserContext] = worker;
    }

    /// <summary>
    /// The worker of the request's user; otherwise, when the request allows it, any activated
    /// worker; otherwise the default worker.
    /// </summary>
    private UserWorker GetWorker(UserRequestBase req)
    {
        // For example, an unknown user with UseRandomActivateWorker true gets the first activated
        // worker in dictionary enumeration order. If there is none, or the flag is false, it gets
        // the default worker.
        if (_workers.TryGetValue(req.GetContext(), out var worker))
        {
            return worker;
        }
        return (req.UseRandomActivateWorker ? _workers.Values.FirstOrDefault(p => p.IsActivated) : null) ?? _defaultWorker;
    }

    public Task<T> ProcessRequest<T>(UserRequestBase req, Func<UserWorker, Task<T>> func) => func(GetWorker(req));

    public Task ProcessRequest(UserRequestBase req, Func<UserWorker, Task> func) => func(GetWorker(req));

    public void ProcessRequest(UserRequestBase req, Action<UserWorker> act) => act(GetWorker(req));

    /// <summary>
    /// func runs before any Task exists, so its exceptions are thrown directly to the caller. The
    /// blocking GetResult only ever sees a completed task.
    /// </summary>
    private T Process<T>(UserRequestBase req, Func<UserWorker, T> func) => ProcessRequest(req, w => Task.FromResult(func(w))).GetAwaiter().GetResult();

    /// <summary>
    /// Takes a snapshot of the users in _workers, which excludes the default worker.
    /// </summary>
    public List<WindowsUser> GetWindowsUsers() => _workers.Values.Select(p => p.User).ToList();

    /// <summary>
    /// A user that already has a worker only gets the new key.
    /// </summary>
    public void AddWindowsUser(AddWindowsUserRequest req)
    {
        // For a user who already has a worker, only the key is replaced. No new worker or center
        // is created.
        if (_workers.TryGetValue(new UserContext(req.User.Name), out var worker))
        {
            worker.User.UserKey = req.User.UserKey;
            return;
        }
        AddWorker(req.User);
    }

    /// <summary>
    /// Only the map entry is removed. The user's center stays in _centers, so a user added again
    /// shares that center and CreateWorker does not start it a second time.
    /// </summary>
    public void DelWindowsUser(DelWindowsUserRequest req) => _workers.TryRemove(new UserContext(req.UserName), out _);

    public RobotInfoDto GetRobotInfo(UserRequestBase req) => Process(req, w => w.GetRobotInfo());
    public string GetMachineCode(UserRequestBase req) => Process(req, w => w.GetMachineCode());
    public License GetLicense(UserRequestBase req) => Process(req, w => w.GetLicense());
    public void Activate(ActivateRequest req) => ProcessRequest(req, w => w.Activate(req));
    public void SaveUserConfig(SaveUserConfigRequest req) => ProcessRequest(req, w => w.SaveUserConfig(req.Config));
    public UserConfig GetUserConfig(GetUserConfigRequest req) => Process(req, w => w.GetUserConfig());
    public MonitorInitDto MonitorInit(MonitorInitRequest req) => Process(req, w => w.MonitorInit());
    public void MonitorHeartbeat(MonitorHeartbeatRequest req) => ProcessRequest(req, w => w.MonitorHeartbeat());
    public Task Test(UserRequestBase req) => ProcessRequest(req, w => w.Test());

    public List<PackageDto> GetLocalPackages(GetLocalPackagesRequest req) => Process(req, w => w.GetLocalPackages(req));
    public List<PackageDto> GetLocalPackageVersions(GetLocalPackageVersionsRequest req) => Process(req, w => w.GetLocalPackageVersions(req));
    public int GetLocalPackageCount(GetLocalPackageCountRequest req) => Process(req, w => w.GetLocalPackageCount(req));
    public int GetLocalPackageVersionCount(GetLocalPackageVersionCountRequest req) => Process(req, w => w.GetLocalPackageVersionCount(req));
    public string GetLocalPackageMaxVersion(GetLocalPackageMaxVersionRequest req) => Process(req, w => w.GetLocalPackageMaxVersion(req));
    public void ImportLocalPackage(ImportLocalPackageRequest req) => ProcessRequest(req, w => { w.ImportLocalPackage(req); });
    public void DeleteLocalPackageVersion(DeleteLocalPackageVersionRequest req) => ProcessRequest(req, w => w.DeleteLocalPackageVersion(req));

    public string RunLocalPackage(RunLocalPackageRequest req) => Process(req, w => w.RunLocalPackage(req));
    public string RunLocalProject(RunProjectRequest req) => Process(req, w => w.RunLocalProject(req));
    public string RunMarketplacePackage(RunMarketplacePackageRequest req) => Process(req, w => w.RunMarketplacePackage(req));
    public string RunConsolePackage(RunConsolePackageRequest req) => Process(req, w => w.RunConsolePackage(req));
    public string RunDgsFile(RunDgsFileRequest req) => Process(req, w => w.RunDgsFile(req));
    public void StopJob(StopJobRequest req) => ProcessRequest(req, w => w.StopJob(req));
    public void PauseJob(PauseJobRequest req) => ProcessRequest(req, w => w.PauseJob(req));
    public void ResumeJob(ResumeJobRequest req) => ProcessRequest(req, w => w.ResumeJob(req));
    public JobStatus? GetJobStatus(GetJobStatusRequest req) => Process(req, w => w.GetJobStatus(req));
    public JobOutputResult GetJobOutputResult(GetJobOutputResuleRequest req) => Process(req, w => w.GetJobOutputResult(req));
    public List<string> GetJobLogs(GetJobLogsRequest req) => Process(req, w => w.GetJobLogs(req));
    public List<JobRecord> GetJobRecords(GetJobRecordsRequest req) => Process(req, w => w.GetJobRecords(req));
    public void ReportJobLog(ReportJobLogRequest req) => ProcessRequest(req, w => w.ReportJobLog(req));
    public void ReportJobStart(ReportJobStartRequest req) => ProcessRequest(req, w => w.ReportJobStart(req));
    public void ReportJobScreenshot(ReportJobScreenshotRequest req) => ProcessRequest(req, w => w.ReportJobScreenshot(req));

    public Task<Shortcut> SaveShortcutAsync(SaveShortcutRequest req) => ProcessRequest(req, w => w.SaveShortcutAsync(req));
    public Task<string> ExecuteShortcutAsync(ExecuteShortcutRequest req) => ProcessRequest(req, w => w.ExecuteShortcutAsync(req));
    public Task<Shortcut> GetShortcutAsync(GetShortcutRequest req) => ProcessRequest(req, w => w.GetShortcutAsync(req));

    public void BindToConsole(BindToConsoleRequest req) => ProcessRequest(req, w => w.BindToConsole(req));
    public void UnbindToConsole(UnbindToConsoleRequest req) => ProcessRequest(req, w => w.UnbindToConsole());
    public List<PackageDto> GetConsolePackages(GetConsolePackagesRequest req) => Process(req, w => w.GetConsolePackages(req));
    public List<ConsolePackageVersionDto> GetConsolePackageVersions(GetConsolePackageVersionsRequest req) => Process(req, w => w.GetConsolePackageVersions(req));
    public ConsoleAgentResultDto RequestConsoleAgent(ConsoleAgentRequest request) => Process(request, w => w.RequestConsoleAgent(request));
    /// <summary>
    /// CheckVersion and Upgrade run synchronously on the worker. Each result is returned as an
    /// already completed task.
    /// </summary>
    public Task<CheckVersionDto> CheckVersion(CheckVersionRequest req) => ProcessRequest(req, w => Task.FromResult(w.CheckVersion()));
    public Task<UpgradeDto> UpgradeAsync(UpgradeRequest req) => ProcessRequest(req, w => Task.FromResult(w.Upgrade()));
}
