/*
 * Checks licence and activation on the service fixture. A monitor's local activation with a
 * made-up licence text is expected to return 33004 and to push that the robot stays unactivated,
 * which the web API confirms. The machine code the web API reports is compared with
 * /etc/machine-id across calls and a restart of the service in its own process.
 * AuthorizeInterceptorTests builds a worker proxy with the exception and authorize interceptors
 * and checks the refusal code RunConsolePackage gets in each activation state.
 */
using System.Diagnostics;
using System.Net.Http.Json;
using System.Text.Json;
using BraleVex.DataContract.Robot;
using BraleVex.DataContract.Robot.Enums;
using Velrirex.Robot.Platform.IPCMigration;
using Velrirex.Robot.Platform.IPCMigration.Adapter;
using Velrirex.Robot.Platform.IPCMigration.Models;
using Castle.DynamicProxy;
using Xunit;

namespace Velrirex.Robot.Tests;

/// <summary>
/// Licence and activation as a new user meets them on the running service. The project makes no
/// licence key, so no licence text activates the robot.
/// </summary>
[Collection("net.tcp")]
public class LicenceTests(ServiceFixture service) : IClassFixture<ServiceFixture>
{
    [Fact]
    public async Task Monitor_ActivateV2_LocalLicenceText_IsRefusedAndLeavesTheRobotUnactivated()
    {
        // A fresh connect id per run keeps this monitor's pushes apart from those of other
        // monitors on the shared service.
        var id = Guid.NewGuid().ToString("N");
        var adapter = new WcfNetTcpClientAdapter(new ProxyClient { ServerAddress = service.ServerAddress, ConnectId = id });
        Assert.True(adapter.WaitServerAvailable(10_000));
        var monitor = new RobotMonitorProxy(adapter);
        try
        {
            var info = new TaskCompletionSource<ActivateInfoDto>();
            var type = new TaskCompletionSource<ActivateTypes>();
            var finished = new TaskCompletionSource();
            monitor.OnSendActivateInfoEvent += p => info.TrySetResult(p);
            monitor.OnSetActivateTypeEvent += p => type.TrySetResult(p);
            monitor.OnNoticeActivateFinishEvent += () => finished.TrySetResult();

            // ActivateV2 blocks, so it runs on the thread pool while the push handlers above
            // complete their sources.
            var res = await Task.Run(() => monitor.ActivateV2(id, new ActivateRequest { ActivateType = ActivateTypes.Local, License = "a licence text", Sku = Common.Sku.Enterprise }));

            Assert.Equal((33004, "The license is invalid."), (res.ErrorCode, res.Message));
            // The finish notice is awaited first; after it, the activate type and info pushes must
            // each arrive within a further second.
            await finished.Task.WaitAsync(TimeSpan.FromSeconds(5));
            Assert.Equal(ActivateTypes.None, await type.Task.WaitAsync(TimeSpan.FromSeconds(1)));
            var pushed = await info.Task.WaitAsync(TimeSpan.FromSeconds(1));
            Assert.False(pushed.IsLocalActivated);
            Assert.Null(pushed.License);
            var robot = await service.Http.GetFromJsonAsync<JsonElement>("robot");
            Assert.False(robot.GetProperty("result").GetProperty("isActivated").GetBoolean());
        }
        finally
        {
            monitor.ConnectionAdapter.DisConnect();
        }
    }

    [Fact]
    public async Task MachineCode_IsThisMachinesCode_OnEveryCallAndAfterARestart()
    {
        // Both starts share one temporary HOME and working directory, so the second start meets
        // whatever state the first left behind.
        var home = Directory.CreateTempSubdirectory().FullName;
        var codes = new List<string>();
        try
        {
            for (var start = 0; start < 2; start++)
            {
                var port = ServiceFixture.FreePort();
                // Runs the service dll from the test output under dotnet with its own web port and
                // a fresh net.tcp address, separate from the fixture's service.
                var info = new ProcessStartInfo("dotnet") { WorkingDirectory = home, ArgumentList = { Path.Combine(AppContext.BaseDirectory, "Velrirex.Robot.Service.dll"), "--p", port.ToString(), "--ProxyServer:ServerAddress", $"net.tcp://127.0.0.1:{ServiceFixture.FreePort()}/robot" } };
                info.Environment["HOME"] = home;
                using var process = Process.Start(info)!;
                try
                {
                    var http = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{port}/api/v3/") };
                    // Stops once this start has added two codes, or after 150 tries. Connection
                    // failures while the process boots wait 100 ms each; two starts should leave
                    // four codes.
                    for (var i = 0; i < 150 && codes.Count < 2 * (start + 1); i++)
                    {
                        try { codes.Add((await http.GetFromJsonAsync<JsonElement>("robot")).GetProperty("result").GetProperty("machineCode").GetString()); }
                        catch (HttpRequestException) { await Task.Delay(100); }
                    }
                }
                finally
                {
                    // Kill(true) ends the whole process tree. WaitForExit makes sure it is gone
                    // before the next start reuses the folder or the folder is deleted.
                    process.Kill(true);
                    process.WaitForExit();
                }
            }
            // All four codes must equal the trimmed contents of /etc/machine-id.
            Assert.Equal(Enumerable.Repeat(File.ReadAllText("/etc/machine-id").Trim(), 4), codes);
        }
        finally
        {
            Directory.Delete(home, true);
        }
    }
}

/// <summary>
/// AuthorizeInterceptor on a worker proxy built as RobotService builds it. The activation state is
/// set by the test's own worker subclass: nothing in the program can reach it without a licence.
/// </summary>
public class AuthorizeInterceptorTests
{
    /// <summary>
    /// The base constructor gets a context for "user" and nulls. The overrides fix the state the
    /// test sets: activation from the argument, not connected, invariant culture and a console
    /// activation type.
    /// </summary>
    public class ConsoleActivatedWorker(bool activated) : Velrirex.Robot.Service.Worker.UserWorker(new Velrirex.Robot.Service.Abstractions.Worker.UserContext("user"), null, null, null, null)
    {
        public override bool IsActivated => activated;
        public override bool IsConnected => false;
        public override System.Globalization.CultureInfo Culture => System.Globalization.CultureInfo.InvariantCulture;
        public override Common.Enums.ActivateType GetActivateType() => Common.Enums.ActivateType.Console;
    }

    /// <summary>
    /// The activated flag is passed as the proxy's constructor argument. The exception interceptor
    /// is adapted through ToInterceptor and listed before AuthorizeInterceptor.
    /// </summary>
    private static Velrirex.Robot.Service.Worker.UserWorker Worker(bool activated) =>
        (Velrirex.Robot.Service.Worker.UserWorker)new Castle.DynamicProxy.ProxyGenerator().CreateClassProxy(typeof(ConsoleActivatedWorker), new object[] { activated },
            new Velrirex.Robot.Service.Worker.Interceptor.ExceptionInterceptor().ToInterceptor(), new Velrirex.Robot.Service.Worker.Interceptor.AuthorizeInterceptor());

    [Theory]
    [InlineData(false, 33001)] // not activated
    [InlineData(true, 33002)]  // activated by console, offline, on a method that must be online
    public void RunConsolePackage_IsRefused(bool activated, int errorCode)
    {
        // The argument is null, so the refusal is expected before it is used; ThrowsAny also
        // accepts subclasses of WorkerException.
        var ex = Assert.ThrowsAny<Velrirex.Robot.Service.Abstractions.Worker.WorkerException>(() => Worker(activated).RunConsolePackage(null));
        Assert.Equal(errorCode, (int)ex.ErrorCode);
    }
}
