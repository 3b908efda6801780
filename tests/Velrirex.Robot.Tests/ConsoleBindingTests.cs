/*
 * Drives binding of the running service to a console stub, both through a monitor connection and
 * directly through the worker's console link, then checks what the stub recorded and what the
 * monitor was pushed. Each test gets a newly started stub serving packages from its own temporary
 * folder, and both are torn down afterwards. Seen polls the stub's recorded calls for one robot
 * and method, and Until bounds every wait at about 20 seconds. Tests that need the binding to
 * survive replace GetLocalActivated with a function returning true and restore the saved delegate
 * in finally, because xUnit shares the service fixture across the class and runs the net.tcp
 * collection one test at a time.
 */
using System.Security.Cryptography;
using System.Text.Json;
using BraleVex.DataContract.Robot;
using BraleVex.DataContract.Robot.Enums;
using Velrirex.Console.Stub;
using Velrirex.Robot.Common;
using Velrirex.Robot.Platform.Factory;
using JobResult = Velrirex.Robot.Service.Abstractions.Model.JobResult;
using JobSource = Velrirex.Robot.Service.Abstractions.Model.JobSource;
using ConsoleConfigModel = Velrirex.Robot.Service.Abstractions.Model.ConsoleConfigModel;
using Velrirex.Robot.Service.Abstractions.Service.ConsoleCommunication.Dto;
using Velrirex.Robot.Service.Abstractions.Worker;
using Velrirex.Robot.Service.Abstractions.Worker.Console.Dto;
using Velrirex.Robot.Service.Worker;
using Xunit;

namespace Velrirex.Robot.Tests;

/// <summary>
/// Binding the running service to the console stand-in (stubs/Velrirex.Console.Stub), as the
/// monitor does. The stand-in grants no licence.
/// </summary>
[Collection("net.tcp")]
public class ConsoleBindingTests(ServiceFixture service) : IClassFixture<ServiceFixture>, IAsyncLifetime
{
    /// <summary>
    /// xUnit builds the class anew for each test, so every test gets a fresh temporary folder; the
    /// stub serves packages from it and DisposeAsync deletes it.
    /// </summary>
    private readonly string _packages = Directory.CreateTempSubdirectory().FullName;
    private ConsoleStub _stub;

    /// <summary>
    /// Runs before each test, so no test sees robots or calls left by another.
    /// </summary>
    public async Task InitializeAsync() => _stub = await ConsoleStub.StartAsync(0, _packages, 1);

    public async Task DisposeAsync()
    {
        await _stub.DisposeAsync();
        // The recursive delete also removes packages and downloads that a test wrote into the
        // folder.
        Directory.Delete(_packages, true);
    }

    /// <summary>Waits until the check holds.</summary>
    private static async Task<bool> Until(Func<bool> check)
    {
        // Polls up to 200 times at 100 ms, about 20 seconds, and stops early once the check holds;
        // the final call evaluates the check again, so a check that became true during the last
        // delay still counts.
        for (var i = 0; i < 200 && !check(); i++) await Task.Delay(100);
        return check();
    }

    /// <summary>
    /// The arguments of a call of the method the stand-in saw from the robot (that matches).
    /// Other services started in this process bind too, as every one hears the monitor's calls.
    /// </summary>
    private async Task<JsonElement[]> Seen(Guid robotId, string method, Func<JsonElement[], bool> match = null)
    {
        // Filtering on the robot id ignores calls from other robots; when a match is given, it
        // also filters on the call's JSON arguments.
        Call Find() => _stub.Calls.FirstOrDefault(p => p.RobotId == robotId && p.Method == method && (match == null || match(p.Args)));
        // The method name is the assertion message, so a timeout reports which call never arrived.
        Assert.True(await Until(() => Find() != null), method);
        // Find runs again after the wait because Until returns only whether the check held.
        return Find().Args;
    }

    /// <summary>The worker of the monitor's user.</summary>
    private UserWorker Worker() => service.Worker();

    /// <summary>
    /// The tests read IsBound and IsConnected on this link after their monitor calls.
    /// </summary>
    private IConsoleCommunicationService ConsoleLink() => Worker().ServiceCenter.ConsoleCommunicationService;

    /// <summary>
    /// WaitAsync throws a TimeoutException if the push has not come within 10 seconds.
    /// </summary>
    private static async Task<T> Pushed<T>(TaskCompletionSource<T> push) => await push.Task.WaitAsync(TimeSpan.FromSeconds(10));

    [Fact]
    public async Task BindV2_TheConsolesAnswerOfNoSku_EndsTheBinding_LeavesNoSavedBinding_AndTheMonitorIsTold()
    {
        var robot = _stub.CreateRobot();
        var monitor = service.Monitor(out var id);
        try
        {
            var unbound = new TaskCompletionSource<ActivateInfoDto>();
            // Only an activate-info push with IsBoundToConsole false completes the source, so
            // pushes sent while the robot is still bound are ignored.
            monitor.OnSendActivateInfoEvent += p => { if (!p.IsBoundToConsole) unbound.TrySetResult(p); };

            // An ErrorCode of 0 only accepts the bind; the unbinding comes later, driven by the
            // console's answers.
            Assert.Equal(0, monitor.BindV2(id, new RobotBindConfigDto { ConnectionString = robot.ConnectionString }).ErrorCode);

            // The registration must carry this host's machine id as the machineCode of its first
            // argument, read from /etc/machine-id with the trailing newline trimmed.
            Assert.Equal(File.ReadAllText("/etc/machine-id").Trim(), (await Seen(robot.Id, "RobotRegisterAsync"))[0].GetProperty("machineCode").GetString());
            await Seen(robot.Id, "ReportStatusAsync");
            await Pushed(unbound);
            // IsBound turns false asynchronously, so it is polled rather than read once.
            Assert.True(await Until(() => !ConsoleLink().IsBound));
            // Nothing is left to bind again from at the next start.
            Assert.Null(Worker().ServiceCenter.ConfigService.GetUserCommonConfig<ConsoleConfigModel>(PlatformFactory.UserManager.GetCurrent().Uid, Consts.ConsoleSettingFileName));
        }
        finally
        {
            // Runs even when an assertion fails, so the monitor connection never outlives the
            // test.
            monitor.ConnectionAdapter.DisConnect();
        }
    }

    [Fact]
    public async Task BindV2_ARobotTheConsoleKeeps_ReportsListsAndDownloadsPackages_ThenUnbindV2Unbinds()
    {
        // A 5000-byte random file laid out as package folder and version file name; the test later
        // expects the stub to list it as package Demo, version 1.0.0.
        var file = Path.Combine(_packages, "Demo", "1.0.0.dgs");
        Directory.CreateDirectory(Path.GetDirectoryName(file)!);
        File.WriteAllBytes(file, RandomNumberGenerator.GetBytes(5000));
        var robot = _stub.CreateRobot();
        var console = ConsoleLink();
        // Saved so that finally can put the original delegate back on the shared service.
        var localActivated = console.GetLocalActivated;
        // Behind the console's licence check: a robot activated on this machine keeps its binding
        // without a SKU from the console.
        console.GetLocalActivated = () => true;
        var monitor = service.Monitor(out var id);
        try
        {
            var bindConfig = new TaskCompletionSource<RobotBindConfigDto>();
            var connected = new TaskCompletionSource<RobotConnectionStatus>();
            monitor.OnSetRobotBindConfigEvent += p => { if (p != null) bindConfig.TrySetResult(p); };
            monitor.OnSetRobotConnectionStatusEvent += p => { if (p == RobotConnectionStatus.Connected) connected.TrySetResult(p); };

            Assert.Equal(0, monitor.BindV2(id, new RobotBindConfigDto { ConnectionString = robot.ConnectionString }).ErrorCode);

            // The bind config pushed to the monitor carries the same connection string that was
            // given to BindV2.
            Assert.Equal(robot.ConnectionString, (await Pushed(bindConfig)).ConnectionString);
            await Pushed(connected);
            Assert.True(console.IsConnected);
            // The machine report nests the host name under osInfo.machineName of its first
            // argument.
            Assert.Equal(Environment.MachineName, (await Seen(robot.Id, "ReportMachineInfoAsync"))[0].GetProperty("osInfo").GetProperty("machineName").GetString());
            await Seen(robot.Id, "ReportDeviceInfoAsync");
            // userNames must include the account that runs the tests.
            Assert.Contains(Environment.UserName, (await Seen(robot.Id, "ReportUserAsync"))[0].GetProperty("userNames").EnumerateArray().Select(p => p.GetString()));
            // With GetLocalActivated returning true, the status report names the sku
            // LocalActivated.
            await Seen(robot.Id, "ReportStatusAsync", p => p[0].GetProperty("sku").GetString() == "LocalActivated");

            // Assert.Single fails on zero packages or on several, and otherwise returns the one
            // package.
            var package = Assert.Single((await monitor.GetConsolePackages(id, new GetConsolePackagesRequest())).Result);
            Assert.Equal("Demo", package.Name);
            var version = Assert.Single((await monitor.GetConsolePackageVersions(id, new GetConsolePackageVersionsRequest { Id = package.Id })).Result);
            Assert.Equal("1.0.0", version.Version);
            // A download whose file is there already but does not match the console's hash is made again.
            var saveTo = Path.Combine(_packages, "download.dgs");
            // Two rounds: the first downloads to a new path; the second finds that file
            // overwritten with text and must replace it with the package bytes again.
            for (var i = 0; i < 2; i++)
            {
                await console.DownloadDgs(new DownloadDgsRequest { PackageId = package.Id, PackageVersionId = version.Id, SaveTo = saveTo });
                Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(saveTo));
                File.WriteAllText(saveTo, "changed");
            }

            var info = new TaskCompletionSource<ActivateInfoDto>();
            // A new source catches the next activate-info push of any kind, because the handlers
            // attached earlier stay in place.
            monitor.OnSendActivateInfoEvent += p => info.TrySetResult(p);
            Assert.Equal(0, monitor.UnbindV2(id).ErrorCode);
            Assert.False((await Pushed(info)).IsBoundToConsole);
            // Both flags are read once the unbound push has arrived.
            Assert.False(console.IsBound || console.IsConnected);
        }
        finally
        {
            // Restored first, so the shared service stops counting as locally activated before
            // later tests run.
            console.GetLocalActivated = localActivated;
            monitor.ConnectionAdapter.DisConnect();
        }
    }

    [Fact]
    public async Task ActivateV2_ByTheConsole_TheConsoleGrantsNoSku_LeavesTheRobotUnactivated()
    {
        var robot = _stub.CreateRobot();
        var monitor = service.Monitor(out var id);
        try
        {
            var unbound = new TaskCompletionSource<ActivateInfoDto>();
            monitor.OnSendActivateInfoEvent += p => { if (!p.IsBoundToConsole) unbound.TrySetResult(p); };
            // ActivateV2 returns its result synchronously, so Task.Run keeps it off the test's
            // thread while the stub answers; asking for the Enterprise SKU changes nothing,
            // because the stub grants none.
            var res = await Task.Run(() => monitor.ActivateV2(id, new ActivateRequest { ActivateType = ActivateTypes.Console, ConnectionString = robot.ConnectionString, ConsoleVersion = ConsoleVersion.V4, Sku = Sku.Enterprise }));

            Assert.Equal(0, res.ErrorCode);
            await Seen(robot.Id, "ReportStatusAsync");
            // Once the robot is unbound, the pushed info reports the activation type None.
            Assert.Equal(ActivateTypes.None, (await Pushed(unbound)).ActivateType);
            Assert.True(await Until(() => !ConsoleLink().IsBound));
            // Without a granted SKU, activation through the console leaves the worker unactivated.
            Assert.False(Worker().IsActivated);
        }
        finally
        {
            monitor.ConnectionAdapter.DisConnect();
        }
    }

    [Fact]
    public async Task JobResult_ThatCannotBeSent_IsSentAgainOnceTheRobotHasReconnected()
    {
        var robot = _stub.CreateRobot();
        var console = ConsoleLink();
        var localActivated = console.GetLocalActivated;
        console.GetLocalActivated = () => true;
        try
        {
            // Binds on the console link itself, with no monitor, using the V4 version.
            console.Bind(new BindRequest { BindKey = robot.ConnectionString, Version = ConsoleVersion.V4 });
            // The stub tells the robot to disconnect with a reason, which drops the connection
            // while the binding stays.
            await _stub.SendAsync(robot.Id, "DisconnectAsync", new { Reason = "maintenance" });
            Assert.True(await Until(() => !console.IsConnected));

            var runInstanceId = Guid.NewGuid();
            // Reported while disconnected; the JobId becomes the runInstanceId that the stub later
            // sees.
            await console.ReportJobResult(new JobResult { JobId = runInstanceId.ToString(), SourceJobId = Guid.NewGuid().ToString(), Source = JobSource.Console, IsSuccess = true });

            // This passes only once the robot has reconnected and sent the held result.
            await Seen(robot.Id, "ReportCompletionAsync", p => p[0].GetProperty("runInstanceId").GetGuid() == runInstanceId);
        }
        finally
        {
            console.Unbind();
            console.GetLocalActivated = localActivated;
        }
    }

    [Fact]
    public async Task Belretec_Bind_Registers_AndTheInvalidLicenceLeavesItUnlicensed()
    {
        var robot = _stub.CreateRobot();
        var console = ConsoleLink();
        try
        {
            // A Belretec bind uses the robot's separate Belretec connection string as its key.
            console.Bind(new BindRequest { BindKey = robot.BelretecConnectionString, Version = ConsoleVersion.Belretec });

            // The stand-in answers a Register with the right supplier by the robot's licence,
            // unsigned; the robot then closes.
            await Seen(robot.Id, "Register");
            // The first argument of Close is the reason text.
            Assert.Equal("invalid license", (await Seen(robot.Id, "Close"))[0].GetString());
            // The binding stays set even though the connection was closed.
            Assert.True(console.IsBound);
            Assert.False(console.IsConnected);
        }
        finally
        {
            console.Unbind();
        }
    }

    [Fact]
    public void Belretec_BindToAGatewayThatDoesNotAnswer_IsRefused()
    {
        // A port taken from FreePort, where nothing listens, so no gateway can answer there.
        var closed = $"http://127.0.0.1:{ServiceFixture.FreePort()}";
        var console = ConsoleLink();
        // Keeps the robot's Belretec key but points it at the closed address by replacing the
        // stub's URL.
        var bindKey = _stub.CreateRobot().BelretecConnectionString.Replace(_stub.Url, closed);

        // Bind reaches the gateway during the call and throws instead of keeping a binding.
        Assert.Throws<Velrirex.Robot.ConsoleAPI.Exceptions.ConnectionInvalidException>(() => console.Bind(new BindRequest { BindKey = bindKey, Version = ConsoleVersion.Belretec }));
        Assert.False(console.IsBound);
    }

    [Fact]
    public async Task Belretec_ARefusedRegister_IsNotSentAgainAtOnce_NorAfterUnbind()
    {
        var robot = _stub.CreateRobot();
        var console = ConsoleLink();
        // Counts this robot's Register calls; it is read after the wait and again after Unbind.
        int Registers() => _stub.Calls.Count(p => p.RobotId == robot.Id && p.Method == "Register");
        try
        {
            // The stand-in closes the socket on a wrong supplier key; the heartbeat retries.
            console.Bind(new BindRequest { BindKey = robot.BelretecConnectionString.Replace("SupplierKey=", "SupplierKey=0"), Version = ConsoleVersion.Belretec });
            await Seen(robot.Id, "Register");
            await Task.Delay(3000);
            // In three seconds the heartbeat may retry once, so one or two Registers pass; more
            // would mean the Register was sent again at once.
            Assert.InRange(Registers(), 1, 2);
        }
        finally
        {
            console.Unbind();
        }
        // The count taken right after Unbind must not grow during the next two seconds.
        var registers = Registers();
        await Task.Delay(2000);
        Assert.Equal(registers, Registers());
    }
}
