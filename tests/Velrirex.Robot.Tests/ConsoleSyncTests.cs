/*
 * Checks what stays in step between the running service and a console stub once a robot is bound:
 * version checks and upgrade notices, user config in both directions, task schedulers,
 * impersonation tokens for console jobs, and executors' console requests. InitializeAsync forces
 * GetLocalActivated to true, binds, and waits for the connection, so every test starts connected;
 * DisposeAsync unbinds and restores the delegate. Seen waits for this robot's call of a method
 * whose arguments pass a match. The executor test registers its own connect id by writing into the
 * controller's private executor map and removes it afterwards.
 */
using System.Collections.Concurrent;
using System.Reflection;
using System.Security.Cryptography;
using System.Text.Json;
using BraleVex.DataContract.Robot;
using Microsoft.Extensions.DependencyInjection;
using Velrirex.Console.Stub;
using Velrirex.DataType.Console;
using Velrirex.Robot.Common;
using Velrirex.Robot.Platform.IPCMigration.Adapter;
using Velrirex.Robot.Platform.IPCMigration.Models;
using Velrirex.Robot.Service.Abstractions.ConsoleProxy;
using Velrirex.Robot.Service.Abstractions.Controller.Client.Interface;
using Velrirex.Robot.Service.Abstractions.Model;
using Velrirex.Robot.Service.Abstractions.Service.ConsoleCommunication.Dto;
using Velrirex.Robot.Service.Abstractions.Worker;
using Velrirex.Robot.Service.BL;
using Velrirex.Robot.Service.Controller;
using Velrirex.Robot.Service.Worker;
using Xunit;

namespace Velrirex.Robot.Tests;

/// <summary>
/// What the running service and the console stand-in keep in step once the robot is bound:
/// config, task schedulers, version and upgrade, and the executors' console calls. Behind the
/// console's licence check, the robot counts as activated on this machine so that it stays bound.
/// </summary>
[Collection("net.tcp")]
public class ConsoleSyncTests(ServiceFixture service) : IClassFixture<ServiceFixture>, IAsyncLifetime
{
    private readonly string _packages = Directory.CreateTempSubdirectory().FullName;
    private ConsoleStub _stub;
    private Velrirex.Console.Stub.Robot _robot;
    private Func<bool> _localActivated;

    /// <summary>
    /// Resolved from the host's services each time it is read.
    /// </summary>
    private IClientController<UserWorker> Controller => service.Host.Services.GetRequiredService<IClientController<UserWorker>>();

    private UserWorker Worker() => service.Worker();

    private IConsoleCommunicationService Console => Worker().ServiceCenter.ConsoleCommunicationService;

    public async Task InitializeAsync()
    {
        _stub = await ConsoleStub.StartAsync(0, _packages, 1);
        _robot = _stub.CreateRobot();
        _localActivated = Console.GetLocalActivated;
        Console.GetLocalActivated = () => true;
        Console.Bind(new BindRequest { BindKey = _robot.ConnectionString, Version = ConsoleVersion.V4 });
        // Setup fails if no connection comes within about 20 seconds.
        Assert.True(await Until(() => Console.IsConnected));
    }

    public async Task DisposeAsync()
    {
        Console.Unbind();
        Console.GetLocalActivated = _localActivated;
        await _stub.DisposeAsync();
        Directory.Delete(_packages, true);
    }

    private static async Task<bool> Until(Func<bool> check)
    {
        for (var i = 0; i < 200 && !check(); i++) await Task.Delay(100);
        return check();
    }

    private async Task<JsonElement[]> Seen(string method, Func<JsonElement[], bool> match)
    {
        Call Find() => _stub.Calls.FirstOrDefault(p => p.RobotId == _robot.Id && p.Method == method && match(p.Args));
        Assert.True(await Until(() => Find() != null), method);
        return Find().Args;
    }

    [Fact]
    public async Task CheckVersionV2_AnswersNoNewerVersion_AndUpgradeTellsTheMonitorWhereTheConsoleServesTheInstaller()
    {
        var monitor = service.Monitor(out var id);
        try
        {
            var check = await monitor.CheckVersionV2(id);
            Assert.Equal(0, check.ErrorCode);
            // The stub offers no newer version.
            Assert.False(check.Result.HasNewVersion);

            var url = new TaskCompletionSource<string>();
            var result = new TaskCompletionSource<UpgradeDto>();
            monitor.OnUpgradeNotifyEvent += p => url.TrySetResult(p);
            monitor.OnSendUpgradeResultEvent += p => result.TrySetResult(p);
            monitor.Upgrade(id, new UpgradeRequestDto());
            // The notice carries the stub's latest-version installer address for the Enterprise
            // Robot build.
            Assert.Equal($"{_stub.Url}/v2/installations/Robot/Enterprise/latestVersion", await url.Task.WaitAsync(TimeSpan.FromSeconds(10)));
            await result.Task.WaitAsync(TimeSpan.FromSeconds(10));
        }
        finally
        {
            monitor.ConnectionAdapter.DisConnect();
        }
    }

    [Fact]
    public async Task UpgradeAsync_FromTheConsole_TellsTheMonitorWhereTheConsoleServesTheInstaller_ThenTheResult()
    {
        var monitor = service.Monitor(out var id);
        try
        {
            await monitor.MonitorInitV3(id, new MonitorInitRequest());
            var pushes = new ConcurrentQueue<string>();
            monitor.OnUpgradeNotifyEvent += p => pushes.Enqueue(p);
            monitor.OnSendUpgradeResultEvent += p => pushes.Enqueue("result");
            await _stub.SendAsync(_robot.Id, "UpgradeAsync");
            // Exactly two pushes are expected; ConcurrentQueue keeps their arrival order, with the
            // installer address before the result.
            Assert.True(await Until(() => pushes.Count == 2));
            Assert.Equal(new[] { $"{_stub.Url}/v2/installations/Robot/Enterprise/latestVersion", "result" }, pushes);
        }
        finally
        {
            monitor.ConnectionAdapter.DisConnect();
        }
    }

    [Fact]
    public async Task Config_SavedOnTheRobot_GoesToTheConsole_AndOneFromTheConsole_IsSavedAndPushedToTheMonitor()
    {
        // Saved by this service's worker: every service started in this process hears a monitor's save.
        Worker().SaveUserConfig(new UserConfigModel(Worker().GetUserConfig()) { LogStorageMaxDay = 23 });
        // The worker's LogStorageMaxDay is sent to the console as logRetainDays.
        await Seen("SyncConfigurationAsync", p => p[0].GetProperty("logRetainDays").GetInt32() == 23);

        var monitor = service.Monitor(out var id);
        try
        {
            await monitor.MonitorInitV3(id, new MonitorInitRequest());
            var pushed = new TaskCompletionSource<RobotConfigurationDto>();
            // Only the push carrying the console's value 5 completes the source.
            monitor.OnSetRobotConfigurationEvent += p => { if (p.LogStorageMaxDay == 5) pushed.TrySetResult(p); };
            await _stub.SendAsync(_robot.Id, "SyncConfigurationAsync", new { LogRetainDays = 5, RunOnStartup = false, ConfigId = "console-config", LastModifiedAtUTC = DateTimeOffset.UtcNow });
            await pushed.Task.WaitAsync(TimeSpan.FromSeconds(10));
            // The console's LogRetainDays and ConfigId are both saved into the worker's user
            // config.
            Assert.Equal((5, "console-config"), (Worker().GetUserConfig().LogStorageMaxDay, Worker().GetUserConfig().ConfigId));
        }
        finally
        {
            monitor.ConnectionAdapter.DisConnect();
        }
    }

    [Fact]
    public async Task TaskScheduler_Saved_IsSyncedToTheConsole_AndListedByTheGlobalQuery()
    {
        // Creates a scheduler through the service's HTTP API, with id 0 and triggerType 2 at
        // interval 1 and executeTime 09:00.
        var (status, _) = await service.Call(HttpMethod.Post, "taskschedulers", JsonSerializer.Serialize(new
        {
            id = 0, name = "Nightly", packageSource = 1, packageName = "Demo", packageVersion = "1.0.0", enabled = true,
            triggerType = 2, trigger = new { interval = 1, executeTime = "09:00:00" }, startTime = "2030-01-01T00:00:00"
        }));
        Assert.Equal(System.Net.HttpStatusCode.OK, status);
        // The sync's first argument lists the local schedulers, and one of them must be Nightly.
        await Seen("SyncRobotLocalTaskScheduler", p => p[0].GetProperty("taskSchedulers").EnumerateArray().Any(t => t.GetProperty("name").GetString() == "Nightly"));

        var monitor = service.Monitor(out var id);
        try
        {
            var tasks = (await monitor.ProxyQueryGlobalTaskScheduler(id, new ProxyQueryGlobalTaskSchedulerRequest { MinTime = new DateTime(2029, 12, 31) })).Result;
            // MinTime falls before the start, so the next run is the start day at midnight plus
            // the 09:00 execute time.
            Assert.Equal(new DateTime(2030, 1, 1, 9, 0, 0), Assert.Single(tasks, p => p.Name == "Nightly").NextRunTime);
        }
        finally
        {
            monitor.ConnectionAdapter.DisConnect();
        }
    }

    [Fact]
    public async Task QueryConsoleMarkets_ForAJobOfTheConsole_GoesWithTheTokenOfTheUserWhoStartedIt()
    {
        var job = new InternalJob { JobId = Guid.NewGuid().ToString() };
        // Marks the job as triggered by a console user with a random id.
        job.SetProperty(ConsoleConsts.CustomProperty.TriggeredByUserId, Guid.NewGuid().ToString());
        // The stub has no markets, so the answer is empty, but a token must have been requested
        // first.
        Assert.Empty(await Console.QueryConsoleMarkets(job));
        // The token request names the job's JobId as its runInstanceId.
        await Seen("AcquireImpersonationToken", p => p[0].GetProperty("runInstanceId").GetString() == job.JobId);
    }

    [Fact]
    public void RequestConsoleAgent_FromAnExecutor_IsAnsweredByTheConsole_AndSendsItsFiles()
    {
        var file = Path.Combine(_packages, "Demo", "1.0.0.dgs");
        Directory.CreateDirectory(Path.GetDirectoryName(file)!);
        File.WriteAllBytes(file, RandomNumberGenerator.GetBytes(100));
        var id = Guid.NewGuid().ToString("N");
        // Reflection puts the id into ClientController's private _executors map with the current
        // user, so the controller knows this connect id as an executor's.
        var executors = (ConcurrentDictionary<string, UserContext>)typeof(ClientController).GetField("_executors", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(Controller)!;
        executors[id] = new UserContext(Environment.UserName);
        // A net.tcp client to the service's address with that connect id, acting as an executor.
        var executor = new WcfNetTcpClientAdapter(new ProxyClient { ServerAddress = service.ServerAddress, ConnectId = id });
        try
        {
            executor.Connect();
            // A GET of /packages/ plus the version id is relayed to the stub and returns the
            // package file's bytes raw.
            var result = executor.RequestConsoleAgent(new ConsoleRequest { RouteUrl = $"/packages/{_stub.GetPackages()[0].VersionId}", RequestType = ConsoleRequestType.Get });
            Assert.True(result.IsSuccessful);
            Assert.Equal(File.ReadAllBytes(file), result.RawBytes);

            // A POST to /files uploads the package file with a kind parameter; the stub answers
            // with the stored file's id under resultValue.fileId.
            var upload = executor.RequestConsoleAgent(new ConsoleRequest { RouteUrl = "/files", RequestType = ConsoleRequestType.Post, Files = new() { file }, Parameters = new() { ["kind"] = "dgs" } });
            Assert.True(upload.IsSuccessful);
            var fileId = JsonDocument.Parse(upload.Data).RootElement.GetProperty("resultValue").GetProperty("fileId").GetString();
            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(_stub.FilePath(fileId!)));
        }
        finally
        {
            executor.DisConnect();
            // Removed after disconnecting, so the shared controller keeps no entry for this
            // connect id.
            executors.TryRemove(id, out _);
        }
    }
}
