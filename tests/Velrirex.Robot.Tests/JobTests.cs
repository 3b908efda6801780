/*
 * Runs real jobs end to end against a service host built in-process by JobFixture. The fixture
 * starts RobotService, takes the current user's running worker and wraps its services in a bare
 * UserWorker, then polls the web API until it answers. Tests start runs directly on that worker
 * and follow them through the web API's job list and log endpoints. They steer or watch the runs
 * through RobotMonitorProxy clients connected over net.tcp. Record and Until poll with bounded
 * retries, so most assertions wait for a state instead of sleeping for a fixed time.
 */
using System.Net;
using System.Text;
using System.Text.Json;
using BraleVex.DataContract.Robot;
using Microsoft.Extensions.Hosting;
using Velrirex.Robot.Common;
using Velrirex.Robot.Common.Enums;
using Velrirex.Robot.Platform.Factory;
using Velrirex.Robot.Platform.IPCMigration;
using Velrirex.Robot.Platform.IPCMigration.Adapter;
using Velrirex.Robot.Platform.IPCMigration.Models;
using Velrirex.Robot.Service;
using Velrirex.Robot.Service.Abstractions.Entity;
using RunLocalPackageRequest = Velrirex.Robot.Service.Abstractions.Service.Dto.RunLocalPackageRequest;
using UserRequestBase = Velrirex.Robot.Service.Abstractions.Service.Dto.UserRequestBase;
using Velrirex.Robot.Service.Abstractions.Worker.Job.Dto;
using Velrirex.Robot.Service.Worker;
using Xunit;
using JobStatus = Velrirex.Robot.Service.Abstractions.Model.JobStatus;
using MonitorInitRequest = BraleVex.DataContract.Robot.MonitorInitRequest;

namespace Velrirex.Robot.Tests;

/// <summary>
/// The robot service started as RobotMainService starts it, under a temporary HOME, with its web API
/// and net.tcp server on free loopback ports and the executor stand-in beside it. The licence check
/// lets no run through, so runs begin behind it: on a UserWorker that is not wrapped in the
/// interceptors, over the services of the running worker of this user.
/// </summary>
public sealed class JobFixture : IDisposable
{
    public string Home { get; } = Directory.CreateTempSubdirectory().FullName;
    public string User { get; } = PlatformFactory.UserManager.GetCurrent().UserName;
    /// <summary>
    /// The same net.tcp address is handed to the host on its command line and to every monitor that
    /// Monitor connects.
    /// </summary>
    public string ServerAddress { get; } = $"net.tcp://127.0.0.1:{ServiceFixture.FreePort()}/robot";
    public IHost Host { get; }
    public UserWorker Worker { get; }
    public HttpClient Http { get; }

    public JobFixture()
    {
        // Set before the host is built and started, so the service sees the temporary folder as
        // HOME. Dispose deletes that folder, along with the packages Dgs writes there.
        Environment.SetEnvironmentVariable("HOME", Home);
        Consts.CurrentModule = RobotModule.Console;
        var webPort = ServiceFixture.FreePort();
        // The web port and the net.tcp address are passed as command-line settings. The executor
        // and agent paths are relative and resolve against the test output folder.
        Host = Service.Program.CreateHostBuilder(new[] { "--p", webPort.ToString(), "--ProxyServer:ServerAddress", ServerAddress, "--RobotProxyConfig:ExecutorPath", "executor/Velrirex.Executor", "--AgentPath", "Velrirex.Robot.Agent" }).Build();
        var robot = new RobotService(Host.Services);
        robot.Start();
        // The identity callback hands back the worker that ProcessRequest resolves for this user.
        // Result blocks because the fixture constructor cannot await.
        var worker = robot.ProcessRequest(new UserRequestBase(User, null), w => Task.FromResult(w)).Result;
        // This new worker shares the running worker's service center, so jobs it starts show up in
        // the web API's job list and log endpoints.
        Worker = new UserWorker(worker.UserContext, worker.User, worker.ServiceCenter, null, null);
        Http = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{webPort}/api/v3/") };
        // Tries up to 100 times, 100 ms apart, about 10 s. If the API never answers, the
        // constructor still returns and the first test call fails instead.
        for (var i = 0; i < 100 && !Up(); i++) Thread.Sleep(100);
    }

    private bool Up()
    {
        // An exception from the blocked call arrives wrapped in AggregateException and counts as
        // not up, as does any non-success status.
        try { return Http.PostAsync("test", null).Result.IsSuccessStatusCode; }
        catch (AggregateException) { return false; }
    }

    public void Dispose()
    {
        ServiceFixture.ReleaseNetTcpEvents();
        Directory.Delete(Home, true);
    }
}

[Collection("net.tcp")]
public partial class JobTests(JobFixture service) : IClassFixture<JobFixture>
{
    /// <summary>
    /// Every request carries the current user in a UserName header. The reply body is parsed as
    /// JSON whatever the status, so an empty or non-JSON body throws here.
    /// </summary>
    private async Task<(HttpStatusCode Status, JsonElement Body)> Call(HttpMethod method, string path, string json = null)
    {
        var req = new HttpRequestMessage(method, path) { Content = json == null ? null : new StringContent(json, Encoding.UTF8, "application/json") };
        req.Headers.Add("UserName", service.User);
        var res = await service.Http.SendAsync(req);
        return (res.StatusCode, JsonDocument.Parse(await res.Content.ReadAsStringAsync()).RootElement);
    }

    /// <summary>
    /// Each monitor connects under its own id and sends MonitorInitV3 before it is returned; the
    /// caller adds its push handlers afterwards and disconnects at the end.
    /// </summary>
    private async Task<RobotMonitorProxy> Monitor(string id)
    {
        var adapter = new WcfNetTcpClientAdapter(new ProxyClient { ServerAddress = service.ServerAddress, ConnectId = id });
        Assert.True(adapter.WaitServerAvailable(10_000));
        var monitor = new RobotMonitorProxy(adapter);
        await monitor.MonitorInitV3(id, new MonitorInitRequest());
        return monitor;
    }

    /// <summary>A .dgs package of a project named after the file.</summary>
    private string Dgs(string name) => WorkflowPackageTests.MakePackage(service.Home, name + ".dgs", ("project.json", $"{{\"ProjectName\":\"{name}\"}}"));

    /// <summary>
    /// Arguments are named by position and all typed String; for example ("hello", "world") gives
    /// arg0=hello and arg1=world, the names the logs and outputs are matched on.
    /// </summary>
    private static List<Argument> Arguments(params string[] values) => values.Select((v, i) => new Argument { Name = "arg" + i, Value = v, Type = "String" }).ToList();

    /// <summary>
    /// Builds a fresh package under HOME whose project is named after it, runs it through the
    /// unwrapped worker marked as triggered by WebApi, and returns the job id.
    /// </summary>
    private string RunDgs(string name, params string[] values) =>
        service.Worker.RunDgsFile(new RunDgsFileRequest(service.User) { DgsPath = Dgs(name), TriggeredBy = JobTriggeredType.WebApi, Arguments = Arguments(values) });

    /// <summary>The job's record in GET /api/v3/jobs, once it is in the status.</summary>
    private async Task<JsonElement> Record(string jobId, JobStatus status)
    {
        // Polls up to 300 times at 100 ms, about 30 s, searching only the first 50 records
        // returned. The last element seen goes into the timeout message.
        var record = default(JsonElement);
        for (var i = 0; i < 300; i++)
        {
            record = (await Call(HttpMethod.Get, "jobs?limit=50")).Body.GetProperty("result").EnumerateArray().FirstOrDefault(p => p.GetProperty("jobId").GetString() == jobId);
            // A job not yet listed gives a default element, whose kind is not Object, so the loop
            // keeps polling instead of reading a missing status.
            if (record.ValueKind == JsonValueKind.Object && record.GetProperty("status").GetInt32() == (int)status) return record;
            await Task.Delay(100);
        }
        throw new TimeoutException($"job {jobId} not {status}: {record}");
    }

    /// <summary>
    /// Null when the reply has no result property; the queue test expects this for a cancelled job
    /// that never ran.
    /// </summary>
    private async Task<string> Logs(string jobId) => (await Call(HttpMethod.Get, $"jobs/{jobId}/logs")).Body.TryGetProperty("result", out var logs) ? logs.GetString() : null;

    [Fact]
    public async Task Run_RobotNotActivated_IsRefusedWithWorkerNotActiveYet()
    {
        // Random ids are enough because the expected answer is the not-activated refusal: status
        // 400 with error code 33001.
        var (status, body) = await Call(HttpMethod.Post, $"packages/{Guid.NewGuid()}/{Guid.NewGuid()}/execute", "{}");
        Assert.Equal(HttpStatusCode.BadRequest, status);
        Assert.Equal(33001, body.GetProperty("errorCode").GetInt32());

        var monitor = await Monitor("refused");
        // Over net.tcp the same refusal comes back inside the response, with a null Result and the
        // code, rather than as an exception.
        var run = await monitor.RunJobV2("refused", new RunJobRequest { Source = BraleVex.DataContract.Robot.Enums.JobSource.DgsFile, ProjectPath = Dgs("refused") });
        Assert.Null(run.Result);
        Assert.Equal(33001, run.ErrorCode);
        monitor.ConnectionAdapter.DisConnect();
    }

    [Fact]
    public async Task PublishedPackageRun_TwoArguments_LogsComeBackAndTheRecordEndsCompletedWithTheOutputs()
    {
        var monitor = await Monitor("logs");
        // The log handler is attached before the run starts, so no pushed line can be missed.
        var pushed = Pushed(monitor);
        var publish = JsonSerializer.Serialize(new { name = "echo", version = "1.0.0", filePath = Dgs("echo"), publishUser = "tester" });
        // Publishing answers the new package version's id in result, and that id is what the run
        // below is started with.
        var versionId = (await Call(HttpMethod.Post, "packages", publish)).Body.GetProperty("result").GetString();

        var jobId = service.Worker.RunLocalPackage(new RunLocalPackageRequest(service.User, null)
        {
            IdRequest = new RunLocalPackageRequest.VersionIdRequest { PackageVersionId = versionId },
            Arguments = Arguments("hello", "world")
        });
        var record = await Record(jobId, JobStatus.Completed);
        Assert.Equal(0, record.GetProperty("executorExitCode").GetInt32());
        var outputs = record.GetProperty("outputResult").GetProperty("outputs").EnumerateArray().Select(p => p.GetProperty("name").GetString() + "=" + p.GetProperty("value").GetString());
        // The test expects each argument echoed upper-cased as an output of the same name, so
        // hello becomes arg0=HELLO and world becomes arg1=WORLD.
        Assert.Equal(new[] { "arg0=HELLO", "arg1=WORLD" }, outputs);

        var logs = await Logs(jobId);
        Assert.Contains("arg0 = hello", logs);
        Assert.Contains("arg1 = world", logs);
        // Read under the same lock the push handler takes. The list must hold exactly these two
        // lines in this order.
        lock (pushed) Assert.Equal(new[] { "arg0 = hello", "arg1 = world" }, pushed);
        monitor.ConnectionAdapter.DisConnect();
    }

    [Fact]
    public async Task PackageRun_UnknownVersionId_AnswersAnErrorAndStartsNothing()
    {
        // Counting the listed records before and after shows that the refused run added no job
        // record.
        var records = (await Call(HttpMethod.Get, "jobs?limit=50")).Body.GetProperty("result").GetArrayLength();
        // An unknown version id is expected to throw ArgumentException synchronously from
        // RunLocalPackage, before any job id is returned.
        Assert.Throws<ArgumentException>(() => service.Worker.RunLocalPackage(new RunLocalPackageRequest(service.User, null)
        {
            IdRequest = new RunLocalPackageRequest.VersionIdRequest { PackageVersionId = Guid.NewGuid().ToString() }
        }));
        Assert.Equal(records, (await Call(HttpMethod.Get, "jobs?limit=50")).Body.GetProperty("result").GetArrayLength());
    }

    /// <summary>
    /// A .dgs file runs, its video recorded by the agent (the old recorder) into the job's log folder.
    /// </summary>
    [Fact]
    public async Task DgsFileRun_EndsCompleted_WithItsVideo()
    {
        var jobId = service.Worker.RunDgsFile(new RunDgsFileRequest(service.User) { DgsPath = Dgs("video"), EnableRecordVideo = true, Arguments = Arguments("frame") });
        var record = await Record(jobId, JobStatus.Completed);
        Assert.Equal("FRAME", record.GetProperty("outputResult").GetProperty("outputs")[0].GetProperty("value").GetString());
        // The video is looked for as the job id with .mp4 in the record's logPath and must not be
        // empty.
        Assert.True(new FileInfo(Path.Combine(record.GetProperty("logPath").GetString(), jobId + ".mp4")).Length > 0);
    }

    /// <summary>Collects the job's log lines the monitor is sent.</summary>
    private static List<string> Pushed(RobotMonitorProxy monitor)
    {
        var pushed = new List<string>();
        // Pushes arrive on WCF threads, so every add and every read of the list goes through a
        // lock on the list itself.
        monitor.OnSendJobLogEvent += log => { lock (pushed) pushed.Add(log.Content); };
        return pushed;
    }

    private static async Task Until(Func<bool> check)
    {
        // Checks up to 300 times, 100 ms apart, then asserts once more. A condition never met
        // therefore fails the test instead of passing silently.
        for (var i = 0; i < 300 && !check(); i++) await Task.Delay(100);
        Assert.True(check());
    }

    [Fact]
    public async Task StoppedRun_EndsAborted()
    {
        var monitor = await Monitor("stop");
        var pushed = Pushed(monitor);
        // Twenty arguments give twenty log lines, which leaves time to stop the run midway.
        var jobId = RunDgs("stop", Enumerable.Repeat("step", 20).ToArray());
        // The first pushed line shows the run is underway before the stop is sent.
        await Until(() => { lock (pushed) return pushed.Count > 0; });

        monitor.StopJob("stop", new StopJobRequest { JobId = jobId, UserName = "tester" });
        await Record(jobId, JobStatus.Aborted);
        // The line for the last argument, arg19, must be missing from the stored logs, which shows
        // the stop cut the run short.
        Assert.DoesNotContain("arg19 = step", await Logs(jobId));
        monitor.ConnectionAdapter.DisConnect();
    }

    [Fact]
    public async Task PausedRun_HoldsUntilResumed_ThenEndsCompleted()
    {
        var monitor = await Monitor("pause");
        var pushed = Pushed(monitor);
        var paused = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        var resumed = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        monitor.OnProxyNoticeJobPauseEvent += p => paused.TrySetResult(p.JobId);
        monitor.OnProxyNoticeJobResumeEvent += p => resumed.TrySetResult(p.JobId);
        var jobId = RunDgs("pause", "one", "two", "three");
        await Until(() => { lock (pushed) return pushed.Count > 0; });

        monitor.PauseJob("pause", new PauseJobRequest { JobId = jobId });
        Assert.Equal(jobId, await paused.Task.WaitAsync(TimeSpan.FromSeconds(10)));
        Assert.Equal(BraleVex.DataContract.Robot.Enums.JobStatus.Paused, (await monitor.GetJobStatus("pause", new GetJobStatusRequest { JobId = jobId })).Result.Status);
        // After the pause notice, one second lets lines already in flight arrive. The count taken
        // then must not grow over the next 1.5 s.
        await Task.Delay(1000);
        int held;
        lock (pushed) held = pushed.Count;
        await Task.Delay(1500);
        lock (pushed) Assert.Equal(held, pushed.Count);

        monitor.ResumeJob("pause", new ResumeJobRequest { JobId = jobId });
        Assert.Equal(jobId, await resumed.Task.WaitAsync(TimeSpan.FromSeconds(10)));
        await Record(jobId, JobStatus.Completed);
        // Exactly three lines, one per argument, so nothing was lost or repeated across the pause
        // and resume.
        lock (pushed) Assert.Equal(3, pushed.Count);
        monitor.ConnectionAdapter.DisConnect();
    }

    [Fact]
    public async Task SecondRun_WaitsForTheFirst_AndBatchCancelTakesItFromTheQueue()
    {
        var monitor = await Monitor("queue");
        // The first run has four steps and the second one step. The second is expected to sit in
        // the waiting queue while the first runs.
        var first = RunDgs("first", "a", "b", "c", "d");
        var second = RunDgs("second", "e");
        await Record(first, JobStatus.Running);
        await Record(second, JobStatus.InWaitingQueue);

        // Cancelling by status InWaitingQueue removes only the queued run; the running one goes on
        // to Completed.
        await monitor.ProxyBatchCancelJobs("queue", new ProxyBatchCancelJobsRequest { Status = new() { BraleVex.DataContract.Robot.Enums.JobStatus.InWaitingQueue } });
        await Record(second, JobStatus.Cancelled);
        await Record(first, JobStatus.Completed);
        // The cancelled run never started, so it has no logs and Logs answers null.
        Assert.Null(await Logs(second));
        monitor.ConnectionAdapter.DisConnect();
    }
}
