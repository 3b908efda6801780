/*
 * Runs the console SDK's SignalR robot client against an in-process test console: StartConsole
 * serves a token endpoint and a robot hub on a loopback port, and Connect points a client at both
 * and awaits its registration. Every request that reaches the console goes into a shared Calls
 * object, keyed by method name, which tests then await to check the arguments. The hub's replies
 * carry Calls.ApiVersion, which lets a test lower the console's reported version and watch the
 * client refuse a newer call. ConsoleApiTests reuses StartConsole and Calls with the service's own
 * console proxy.
 */
using System.Collections.Concurrent;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using RobotServices.Sdk.Interface.DTO.Request;
using Velrirex.Console.ClusterServices.RobotClient;
using Velrirex.Console.ClusterServices.RobotService.DTO.Request;
using Velrirex.Console.ClusterServices.RobotService.DTO.Response;
using Velrirex.Console.ClusterServices.RobotService.Enums;
using Velrirex.Console.ClusterServices.StorageService;
using Xunit;

namespace Velrirex.Robot.Tests;

/// <summary>
/// Runs the console SDK's SignalR robot client against a token endpoint and a robot hub served by
/// Kestrel on loopback, as the management console serves them.
/// </summary>
public class ConsoleRobotClientTests
{
    /// <summary>What reached the test console, by method name.</summary>
    public class Calls
    {
        /// <summary>
        /// Returned as ApiVersion in both the register and heartbeat replies, so it must be set
        /// before Connect for the client to see it.
        /// </summary>
        public string ApiVersion = "1.8";
        /// <summary>
        /// Holds one completion source per method name; only the first call of a method is kept,
        /// since later TrySetResult calls on the same source do nothing.
        /// </summary>
        readonly ConcurrentDictionary<string, TaskCompletionSource<object[]>> seen = new();

        /// <summary>
        /// GetOrAdd gives Add and Get the same source whichever runs first.
        /// RunContinuationsAsynchronously keeps a waiting test's continuation off the hub thread
        /// that completes it.
        /// </summary>
        TaskCompletionSource<object[]> Source(string method) =>
            seen.GetOrAdd(method, _ => new TaskCompletionSource<object[]>(TaskCreationOptions.RunContinuationsAsynchronously));

        public void Add(string method, params object[] args) => Source(method).TrySetResult(args);

        /// <summary>
        /// Fails with a TimeoutException if the method has not reached the console within 30
        /// seconds.
        /// </summary>
        public Task<object[]> Get(string method) => Source(method).Task.WaitAsync(TimeSpan.FromSeconds(30));
    }

    public class RobotHub(Calls calls) : Hub
    {
        public RobotRegisterResponseDTO RobotRegisterAsync(RobotRegisterRequestDTO req, object mockToken)
        {
            // Records the Authorization header with the request, so a test can check the token the
            // client fetched.
            calls.Add(nameof(RobotRegisterAsync), req, Context.GetHttpContext()!.Request.Headers.Authorization.ToString());
            return new RobotRegisterResponseDTO { Name = "robot one", ApiVersion = calls.ApiVersion };
        }

        public RobotHeartbeatReply ReportStatusAsync(RobotHeartbeatRequest req)
        {
            calls.Add(nameof(ReportStatusAsync), req);
            // A fixed 60-second interval and the configured ApiVersion in every heartbeat reply.
            return new RobotHeartbeatReply { ReportIntervalSeconds = 60, ApiVersion = calls.ApiVersion, ServerSku = "Enterprise" };
        }

        public void UpdateRunInstanceVideoId(Guid runInstanceId, string videoFileName, object mockToken) =>
            calls.Add(nameof(UpdateRunInstanceVideoId), runInstanceId, videoFileName);

        /// <summary>An upload answer with no URI in it.</summary>
        public MultiUploadSasUri GetUploadUriAsyncV2(GetUploadUriAsyncV2RequestDTO req) => new MultiUploadSasUri();
    }

    /// <summary>
    /// A robot whose every server-to-robot callback does nothing and completes at once; these tests
    /// only check calls that go from robot to console.
    /// </summary>
    class Robot : RobotBase
    {
        public override Task DisconnectAsync(RobotDisconnectRequestDTO req, CancellationToken token) => Task.CompletedTask;
        public override Task StartRunInstanceAsync(StartRunInstanceRequestDTO runInstance, CancellationToken token) => Task.CompletedTask;
        public override Task StopRunInstanceAsync(StopRunInstanceRequestDTO req, CancellationToken token) => Task.CompletedTask;
        public override Task StopRunInstanceSync(StopRunInstanceSyncRequestDTO req, CancellationToken token) => Task.CompletedTask;
        public override Task ServerException(int errorCode, string errorMessage, CancellationToken token) => Task.CompletedTask;
        public override Task PrepareRemoteDesktopAsync(PrepareRemoteDesktopRequestDTO req, CancellationToken token) => Task.CompletedTask;
        public override Task PrepareRealTimeLogUploadingAsync(Guid runInstanceId, CancellationToken token) => Task.CompletedTask;
        public override Task UpgradeAsync(CancellationToken token) => Task.CompletedTask;
        public override Task PauseRunInstanceAsync(PauseRunInstanceRequestDTO req, CancellationToken token) => Task.CompletedTask;
        public override Task PauseRunInstanceSync(PauseRunInstanceSyncRequestDTO req, CancellationToken token) => Task.CompletedTask;
        public override Task ResumeRunInstanceAsync(ResumeRunInstanceRequestDTO req, CancellationToken token) => Task.CompletedTask;
        public override Task ResumeRunInstanceSync(ResumeRunInstanceSyncRequestDTO req, CancellationToken token) => Task.CompletedTask;
        public override Task NotifyRobotRefreshAsync(NotifyRobotRefreshRequestDTO req, CancellationToken token) => Task.CompletedTask;
        public override Task SyncConfigurationAsync(SyncConfigurationRequestDTO req, CancellationToken token) => Task.CompletedTask;
        public override Task QueryJobLogsAsync(Guid queryId, QueryRunInstanceLogRequestDTO req, CancellationToken token) => Task.CompletedTask;
    }

    /// <summary>Starts the test console on loopback: the token endpoint and the robot hub.</summary>
    internal static async Task<WebApplication> StartConsole(Calls calls)
    {
        var builder = WebApplication.CreateBuilder();
        // Port 0 lets the OS choose a free port; app.Urls gives the bound address only after
        // StartAsync.
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        builder.Services.AddSignalR();
        // The hub is built with this same Calls instance through its primary constructor, so the
        // hub and the endpoint write into what the test reads.
        builder.Services.AddSingleton(calls);
        var app = builder.Build();
        // Records the form fields in the order client_id, client_secret, grant_type, scope,
        // matching the array the first test expects.
        app.MapPost("/connect/token", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            calls.Add("token", form["client_id"].ToString(), form["client_secret"].ToString(), form["grant_type"].ToString(), form["scope"].ToString());
            return Results.Json(new { access_token = "token-1", expires_in = 3600, token_type = "Bearer" });
        });
        app.MapHub<RobotHub>("/v2/robothub");
        // Returns once the server listens; the caller owns the app and must call StopAsync.
        await app.StartAsync();
        return app;
    }

    /// <summary>Starts the test console, then connects and registers a robot to it.</summary>
    static async Task<(WebApplication App, SignalRBasedRobotClient Client)> Connect(Calls calls)
    {
        var app = await StartConsole(calls);
        var url = app.Urls.First();

        var client = new SignalRBasedRobotClient(new RobotClientOptions
        {
            ClientId = "robot-1",
            ClientSecret = "secret-1",
            AuthenticationUrl = url + "/connect/token",
            RobotServerUrl = url + "/v2/robothub",
            MachineCode = "machine-1",
        }, new Robot());
        // Returns once the client is registered; the token request, register call and first
        // heartbeat are all recorded in Calls.
        await client.StartAsync(new RobotRegisterRequestDTO { RobotVersion = "3.0.0", License = "licence text" }, CancellationToken.None);
        return (app, client);
    }

    [Fact]
    public async Task Client_GetsToken_Registers_AndItsCallsReachTheHub()
    {
        var calls = new Calls();
        var (app, client) = await Connect(calls);
        try
        {
            Assert.Equal(new object[] { "robot-1", "secret-1", "client_credentials", "apigateway" }, await calls.Get("token"));

            var register = await calls.Get(nameof(RobotHub.RobotRegisterAsync));
            var req = (RobotRegisterRequestDTO)register[0];
            // SdkVersion is not set in the request built in Connect, so the expected "1.10.2"
            // comes from the client itself.
            Assert.Equal(("3.0.0", "licence text", "machine-1", "1.10.2"), (req.RobotVersion, req.License, req.MachineCode, req.SdkVersion));
            Assert.Equal("Bearer token-1", register[1]);

            var heartbeat = (RobotHeartbeatRequest)(await calls.Get(nameof(RobotHub.ReportStatusAsync)))[0];
            // The first heartbeat after registration is marked IsJustStarted.
            Assert.True(heartbeat.IsJustStarted);

            var runInstanceId = Guid.NewGuid();
            await client.UpdateRunInstanceVideoId(runInstanceId, "video-1.mp4");
            Assert.Equal(new object[] { runInstanceId, "video-1.mp4" }, await calls.Get(nameof(RobotHub.UpdateRunInstanceVideoId)));
        }
        finally
        {
            // Stopping the client before the app lets it close its hub connection while the server
            // is still up.
            await client.StopAsync();
            await app.StopAsync();
        }
    }

    [Fact]
    public async Task Call_AboveTheServersApiVersion_IsRefusedBeforeItIsSent()
    {
        var calls = new Calls { ApiVersion = "1.0" };
        var (app, client) = await Connect(calls);
        try
        {
            // UpdateRunInstanceVideoId came with 1.1.
            var ex = await Assert.ThrowsAsync<RobotHubException>(() => client.UpdateRunInstanceVideoId(Guid.NewGuid(), "video-1.mp4"));
            // The hub reported "1.0" at registration, so the client throws this code without a
            // server error.
            Assert.Equal(RobotHubExceptionCode.LowerThanMinimumRequiredApiVersion, ex.ErrorCode);
        }
        finally
        {
            await client.StopAsync();
            await app.StopAsync();
        }
    }
}
