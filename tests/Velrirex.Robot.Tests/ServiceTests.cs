/*
 * Starts the real robot service host against a temporary HOME and free loopback ports, then drives
 * it over HTTP and over a net.tcp monitor connection. ServiceFixture builds and starts the host
 * once for the test class, waits for the web API to answer, and hands out HTTP calls, monitor
 * proxies and the current user's worker. Monitor tests send a request, then use Pushed to
 * re-request monitor infos until the matching push arrives. Dispose stops the host before clearing
 * the net.tcp static events and deleting the temporary folder.
 */
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.Json;
using BraleVex.DataContract.Robot;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Velrirex.Robot.Common;
using Velrirex.Robot.Common.Enums;
using Velrirex.Robot.Platform.IPCMigration;
using Velrirex.Robot.Platform.IPCMigration.Adapter;
using Velrirex.Robot.Platform.IPCMigration.Communication.WcfNetTcp;
using Velrirex.Robot.Platform.IPCMigration.Models;
using Velrirex.Robot.Service.Abstractions.Controller.Client.Interface;
using Xunit;

namespace Velrirex.Robot.Tests;

/// <summary>
/// The robot service started as Program starts it, with its data under a temporary HOME and its
/// web API and net.tcp server on free loopback ports given as command-line settings.
/// </summary>
public sealed class ServiceFixture : IDisposable
{
    private readonly string _home = Directory.CreateTempSubdirectory().FullName;
    public IHost Host { get; }
    public HttpClient Http { get; }
    /// <summary>
    /// Initialised before the constructor body runs, so the address is fixed before the host is
    /// built and is passed to it on the command line.
    /// </summary>
    public string ServerAddress { get; } = $"net.tcp://127.0.0.1:{FreePort()}/robot";

    public ServiceFixture()
    {
        // Set before the host is built, so anything that reads HOME while building or starting
        // sees the temporary folder.
        Environment.SetEnvironmentVariable("HOME", _home);
        Consts.CurrentModule = RobotModule.Console;
        var webPort = FreePort();
        // The web port and the net.tcp address reach the service as command-line settings, in the
        // same way Program receives its arguments.
        Host = Service.Program.CreateHostBuilder(new[] { "--p", webPort.ToString(), "--ProxyServer:ServerAddress", ServerAddress }).Build();
        Host.Start();
        Http = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{webPort}/api/v3/") };
        // Polls for up to 100 tries of 100 ms, about 10 seconds; if the API never answers, the
        // constructor still returns and the tests fail on their own calls.
        for (var i = 0; i < 100 && !Up(); i++) Thread.Sleep(100);
    }

    private bool Up()
    {
        // Blocking on Result wraps a refused connection in an AggregateException, which counts as
        // not up, as does any non-success status.
        try { return Http.PostAsync("test", null).Result.IsSuccessStatusCode; }
        catch (AggregateException) { return false; }
    }

    public async Task<(HttpStatusCode Status, JsonElement Body)> Call(HttpMethod method, string path, string json = null)
    {
        // A null json sends no body, which is how the GET calls are made.
        var req = new HttpRequestMessage(method, path) { Content = json == null ? null : new StringContent(json, Encoding.UTF8, "application/json") };
        // Every call names the current OS user, the same user that Worker asks the service about.
        req.Headers.Add("UserName", Environment.UserName);
        var res = await Http.SendAsync(req);
        var text = await res.Content.ReadAsStringAsync();
        // An empty body gives a default JsonElement, and any GetProperty on it throws.
        return (res.StatusCode, text.Length == 0 ? default : JsonDocument.Parse(text).RootElement);
    }

    public RobotMonitorProxy Monitor(out string id)
    {
        // The N format gives 32 hex digits with no hyphens, and each monitor gets a new id that
        // its calls then carry.
        id = Guid.NewGuid().ToString("N");
        var adapter = new WcfNetTcpClientAdapter(new ProxyClient { ServerAddress = ServerAddress, ConnectId = id });
        // Fails the test if the net.tcp server is not reachable within 10,000 ms.
        Assert.True(adapter.WaitServerAvailable(10_000));
        return new RobotMonitorProxy(adapter);
    }

    internal static int FreePort()
    {
        // Port 0 lets the OS choose a free port, which is read back and released so the caller can
        // bind it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// The IPC part's net.tcp service raises static events, as there is one server to a process: a host
    /// that is done lets go of them, so that it does not answer the next host's calls.
    /// </summary>
    internal static void ReleaseNetTcpEvents()
    {
        // Clearing every non-public static delegate field drops all handlers attached to the
        // service's static events.
        foreach (var field in typeof(WcfNetTcpService).GetFields(BindingFlags.Static | BindingFlags.NonPublic).Where(p => typeof(Delegate).IsAssignableFrom(p.FieldType)))
        {
            field.SetValue(null, null);
        }
    }

    /// <summary>The worker of the monitor's user.</summary>
    public Service.Worker.UserWorker Worker()
    {
        var controller = Host.Services.GetRequiredService<IClientController<Service.Worker.UserWorker>>();
        // The robot service is read from ClientController's private field by reflection, because
        // the controller resolved from DI does not expose it.
        var robot = (Service.RobotService)typeof(Service.Controller.ClientController).GetField("_robotService", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(controller)!;
        // Task.FromResult is passed as the callback, so the value ProcessRequest hands it becomes
        // the task's result, which is then awaited synchronously.
        return robot.ProcessRequest(new Service.Abstractions.Service.Dto.GetRobotInfoRequest(Environment.UserName), Task.FromResult).Result;
    }

    public void Dispose()
    {
        // The host is stopped before its events are released and before its folder is deleted, so
        // no handler of this host stays attached to the static events for the next host.
        Host.StopAsync().Wait();
        ReleaseNetTcpEvents();
        Directory.Delete(_home, true);
    }
}

/// <summary>
/// The service hosts share the process's HOME and the IPC part's static events, and their tests and the
/// console tests wait on timings: they run one at a time, with no other test beside them.
/// </summary>
[CollectionDefinition("net.tcp", DisableParallelization = true)]
public class NetTcpCollection;

[Collection("net.tcp")]
public class ServiceTests(ServiceFixture service) : IClassFixture<ServiceFixture>
{
    /// <summary>Asks for the monitor infos until a push satisfies the check.</summary>
    internal static async Task<T> Pushed<T>(RobotMonitorProxy monitor, string id, Action<Action<T>> subscribe, Func<T, bool> check)
    {
        // Continuations run asynchronously, so a push that completes the task does not run the
        // waiting test inline on the push thread.
        var seen = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        // The handler stays subscribed, and TrySetResult ignores every matching push after the
        // first.
        subscribe(p => { if (check(p)) seen.TrySetResult(p); });
        // Up to 50 requests, each followed by a wait of up to 200 ms, about 10 seconds in all.
        for (var i = 0; i < 50 && !seen.Task.IsCompleted; i++)
        {
            monitor.RequestMonitorInfos(id, new GetMonitorInfoRequest());
            await Task.WhenAny(seen.Task, Task.Delay(200));
        }
        // Throws a TimeoutException if no matching push arrived within one more second.
        return await seen.Task.WaitAsync(TimeSpan.FromSeconds(1));
    }

    [Fact]
    public async Task WebApi_Robot_AnswersNameVersionMachineCodeAndActivation()
    {
        var (status, body) = await service.Call(HttpMethod.Get, "robot");
        Assert.Equal(HttpStatusCode.OK, status);
        var robot = body.GetProperty("result");
        Assert.Equal("Velrirex Robot", robot.GetProperty("name").GetString());
        Assert.Matches(@"^\d+\.\d+\.\d+", robot.GetProperty("version").GetString());
        // The machine code must be exactly 32 lowercase hex digits.
        Assert.Matches("^[0-9a-f]{32}$", robot.GetProperty("machineCode").GetString());
        // The service runs under a fresh HOME, so it starts unactivated.
        Assert.False(robot.GetProperty("isActivated").GetBoolean());
    }

    [Fact]
    public async Task WebApi_Test_Answers200()
    {
        Assert.Equal(HttpStatusCode.OK, (await service.Call(HttpMethod.Post, "test")).Status);
    }

    [Fact]
    public async Task WebApi_RunJob_RobotNotActivated_IsRefusedWithTheLicenceError()
    {
        // Any existing file path serves here, since the request must be refused for the licence
        // with error code 33001.
        var dgs = typeof(ServiceTests).Assembly.Location;
        var (status, body) = await service.Call(HttpMethod.Post, "dgs/execute", JsonSerializer.Serialize(new { dgsPath = dgs }));
        Assert.Equal(HttpStatusCode.BadRequest, status);
        Assert.Equal(33001, body.GetProperty("errorCode").GetInt32());
        Assert.Equal("The robot is not activated yet.", body.GetProperty("message").GetString());
    }

    [Fact]
    public async Task Monitor_SavedConfig_IsReadBackByInitAndByTheConfigPush()
    {
        var monitor = service.Monitor(out var id);
        try
        {
            var config = (await monitor.MonitorInitV3(id, new MonitorInitRequest())).Result.Config;
            config.LogStorageMaxDay = 17;
            // Flipping the flag makes the saved value differ from the starting one, whatever the
            // default is.
            config.ConsoleSessionHold = !config.ConsoleSessionHold;
            monitor.SaveConfiguration(id, new RobotConfigurationPerUserDto { Config = config });

            // The push is recognised by the value 17, so a config pushed before the save does not
            // match.
            var pushed = await Pushed<RobotConfigurationDto>(monitor, id, h => monitor.OnSetRobotConfigurationEvent += h, p => p.LogStorageMaxDay == 17);
            Assert.Equal(config.ConsoleSessionHold, pushed.ConsoleSessionHold);
            var init = (await monitor.MonitorInitV3(id, new MonitorInitRequest())).Result;
            Assert.Equal((17, config.ConsoleSessionHold, config.CultureName), (init.Config.LogStorageMaxDay, init.Config.ConsoleSessionHold, init.Culture));
        }
        finally
        {
            // Disconnecting in finally closes the connection even when an assertion fails.
            monitor.ConnectionAdapter.DisConnect();
        }
    }

    [Fact]
    public async Task Monitor_AddThenDelWindowsUser_ChangesTheUserListPushed()
    {
        var monitor = service.Monitor(out var id);
        try
        {
            monitor.AddWindowsUser(id, new UserDto { UserName = "Runner", Password = "key" });
            var users = await Pushed<List<UserDto>>(monitor, id, h => monitor.OnSetUsersEvent += h, p => p.Any(u => u.UserName == "Runner"));
            // The pushed user list never carries passwords.
            Assert.All(users, u => Assert.Null(u.Password));

            // The user is deleted in lower case but was added as Runner, so the test expects names
            // to match regardless of case.
            monitor.DelWindowsUser(id, "runner");
            await Pushed<List<UserDto>>(monitor, id, h => monitor.OnSetUsersEvent += h, p => p.All(u => u.UserName != "Runner"));
        }
        finally
        {
            monitor.ConnectionAdapter.DisConnect();
        }
    }
}
