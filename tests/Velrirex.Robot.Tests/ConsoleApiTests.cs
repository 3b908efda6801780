using System.Reflection;
using Velrirex.Console.ClusterServices.RobotService.DTO.Request;
using Velrirex.Robot.Common;
using Velrirex.Robot.Common.Enums;
using Velrirex.Robot.ConsoleAPI;
using Velrirex.Robot.Service.Abstractions.ConsoleProxy;
using Velrirex.Robot.Service.Abstractions.ConsoleProxy.Dto;
using Velrirex.Robot.Service.Abstractions.Model;
using Velrirex.Robot.Service.Abstractions.Worker;
using Velrirex.Robot.Service.Abstractions.Worker.Console.Model;
using Xunit;

namespace Velrirex.Robot.Tests;

/// <summary>
/// Drives the V4 console proxy as the robot service does (ConsoleProvider, Startup, Bind) against
/// the loopback test console of <see cref="ConsoleRobotClientTests"/>.
/// </summary>
[Collection("net.tcp")]
public class ConsoleApiTests
{
    /// <summary>Machine metrics that are all zero or empty.</summary>
    public class NoSystemInfo : DispatchProxy
    {
        protected override object Invoke(MethodInfo method, object[] args) =>
            method.ReturnType.IsValueType ? Activator.CreateInstance(method.ReturnType) : null;
    }

    /// <summary>The V4 proxy as the robot service creates it.</summary>
    static ConsoleBase Proxy() => ConsoleProvider.CreateProxyInstance(ConsoleVersion.V4, new UserContext("user"), DispatchProxy.Create<ISystemInfoProvider, NoSystemInfo>());

    /// <summary>The connection string of robot-1 on the test console at this URL.</summary>
    static string ConnectionString(string url) => $"AuthenticationUrl={url}/connect/token;ClientId=robot-1;ClientSecret=secret-1;HubUrl={url}/v2/robothub";

    [Fact]
    public async Task Bind_AfterStartup_RegistersAndKeepsOneHeartbeatLoop()
    {
        var calls = new ConsoleRobotClientTests.Calls();
        var app = await ConsoleRobotClientTests.StartConsole(calls);
        var url = app.Urls.First();
        var connectionString = ConnectionString(url);
        var proxy = Proxy();
        var ticks = 0;
        proxy.GetLicenseRaw = () => "licence text";
        proxy.GetSessionState = () => Task.FromResult(SessionState.Active);
        // Each beat of the proxy's own heartbeat loop reads the robot config once.
        proxy.GetRobotConfig = () => { Interlocked.Increment(ref ticks); return null; };
        try
        {
            // The unbound robot's loop tries to reconnect on its second beat; a long interval keeps
            // that beat out of the bind.
            proxy.Startup(new ConsoleProxyStartupConfig { ConnectionString = connectionString, IsBound = false, HeartbeatInterval = 3000 });
            proxy.Bind(new ConsoleConnectDto { BindKey = connectionString });
            Assert.True(proxy.IsBound);
            Assert.Equal("licence text", ((RobotRegisterRequestDTO)(await calls.Get("RobotRegisterAsync"))[0]).License);

            Interlocked.Exchange(ref ticks, 0);
            await Task.Delay(9500);
            // One loop beats at most 4 times in 9.5 s (the first beat reads it twice, as it
            // reconnects); the loop that Startup began must have ended.
            Assert.InRange(ticks, 1, 5);
        }
        finally
        {
            proxy.Unbind();
            await app.StopAsync();
        }
    }

    [Fact]
    public async Task Dispose_WithoutStop_EndsTheHeartbeatLoop()
    {
        var closed = $"http://127.0.0.1:{ServiceFixture.FreePort()}";
        var proxy = Proxy();
        var ticks = 0;
        proxy.GetRobotConfig = () => { Interlocked.Increment(ref ticks); return null; };
        proxy.Startup(new ConsoleProxyStartupConfig { ConnectionString = ConnectionString(closed), IsBound = false, HeartbeatInterval = 200 });
        await Task.Delay(1000);
        Assert.True(ticks > 0);

        proxy.Dispose();
        await Task.Delay(500);
        Interlocked.Exchange(ref ticks, 0);
        await Task.Delay(1000);
        Assert.Equal(0, ticks);
    }

    [Fact]
    public async Task UploadVideo_ConsoleGivesNoUploadUri_AnswersNoVideoAndKeepsTheFile()
    {
        var app = await ConsoleRobotClientTests.StartConsole(new ConsoleRobotClientTests.Calls());
        var url = app.Urls.First();
        var proxy = Proxy();
        proxy.GetLicenseRaw = () => "licence text";
        var video = Path.GetTempFileName();
        try
        {
            proxy.Bind(new ConsoleConnectDto { BindKey = ConnectionString(url) });
            Assert.Null(await proxy.UploadVideoFile(new UploadFileModel { JobId = Guid.NewGuid().ToString(), FileFullName = video }));
            Assert.True(File.Exists(video));
        }
        finally
        {
            proxy.Unbind();
            await app.StopAsync();
            File.Delete(video);
        }
    }
}
