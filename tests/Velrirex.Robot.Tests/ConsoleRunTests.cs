/*
 * Runs packages sent by the console stub on a robot bound to it, and checks what the robot reports
 * back: start, logs, result, video, log files, pause, resume, stop, and results held across a
 * disconnect. InitializeAsync builds an echo package, starts the stub, forces GetLocalActivated to
 * true, redirects RunJob to the worker's RunConsoleJob and then binds; DisposeAsync unbinds and
 * restores both delegates. Start sends StartRunInstanceAsync with one String argument per value.
 * Seen waits for this robot's call of a method whose arguments mention a given id. Waits here last
 * up to about 30 seconds.
 */
using System.Text.Json;
using Velrirex.Console.Stub;
using Velrirex.Robot.Common;
using Velrirex.Robot.Common.Enums;
using Velrirex.Robot.Service.Abstractions.Entity;
using Velrirex.Robot.Service.Abstractions.Model;
using Velrirex.Robot.Service.Abstractions.Service.ConsoleCommunication.Dto;
using Velrirex.Robot.Service.Abstractions.Service.Dto;
using Velrirex.Robot.Service.Abstractions.Worker;
using Velrirex.Robot.Service.Abstractions.Worker.Job.Dto;
using Xunit;

namespace Velrirex.Robot.Tests;

/// <summary>
/// Runs the console stand-in triggers on a robot bound to it, through the running service with the
/// executor stand-in. The console grants no licence, so they run behind the check: the binding is
/// kept as for a robot activated on this machine, and the console's runs reach the worker without
/// its interceptors (JobFixture.Worker).
/// </summary>
[Collection("net.tcp")]
public class ConsoleRunTests(JobFixture service) : IClassFixture<JobFixture>, IAsyncLifetime
{
    private readonly string _packages = Directory.CreateTempSubdirectory().FullName;
    private ConsoleStub _stub;
    private Velrirex.Console.Stub.Robot _robot;
    /// <summary>
    /// Read from the fixture's worker on every use.
    /// </summary>
    private IConsoleCommunicationService Console => service.Worker.ServiceCenter.ConsoleCommunicationService;
    private Func<bool> _localActivated;
    /// <summary>
    /// Together with _localActivated, holds the delegates that were in place before the test;
    /// DisposeAsync puts both back.
    /// </summary>
    private Func<RunConsoleJobRequest, Task> _runJob;

    public async Task InitializeAsync()
    {
        Directory.CreateDirectory(Path.Combine(_packages, "echo"));
        // The package's project.json names it echo, and it is written as version file 1.0.0 in
        // folder echo.
        WorkflowPackageTests.MakePackage(Path.Combine(_packages, "echo"), "1.0.0.dgs", ("project.json", "{\"ProjectName\":\"echo\"}"));
        _stub = await ConsoleStub.StartAsync(0, _packages, 1);
        _robot = _stub.CreateRobot();
        (_localActivated, _runJob) = (Console.GetLocalActivated, Console.RunJob);
        Console.GetLocalActivated = () => true;
        // Console runs go straight to the worker's RunConsoleJob, each on a pool thread.
        Console.RunJob = req => Task.Run(() => service.Worker.RunConsoleJob(req));
        // Binding comes after both overrides, so the binding uses them from its start.
        Console.Bind(new BindRequest { BindKey = _robot.ConnectionString, Version = ConsoleVersion.V4 });
    }

    public async Task DisposeAsync()
    {
        Console.Unbind();
        (Console.GetLocalActivated, Console.RunJob) = (_localActivated, _runJob);
        await _stub.DisposeAsync();
        Directory.Delete(_packages, true);
    }

    private static async Task<bool> Until(Func<bool> check)
    {
        // 300 rounds of 100 ms, about 30 seconds at most.
        for (var i = 0; i < 300 && !check(); i++) await Task.Delay(100);
        return check();
    }

    /// <summary>The arguments of the robot's call of the method about the run instance.</summary>
    private async Task<JsonElement[]> Seen(string method, Guid id)
    {
        // Matches when the JSON text of any argument contains the id, so it finds run-instance ids
        // as well as query and message ids nested inside objects.
        Call Find() => _stub.Calls.FirstOrDefault(p => p.RobotId == _robot.Id && p.Method == method && p.Args.Any(a => a.ToString().Contains(id.ToString())));
        Assert.True(await Until(() => Find() != null), method);
        return Find().Args;
    }

    /// <summary>The console starts a run instance of its package with these input arguments.</summary>
    private async Task<Guid> Start(params string[] values)
    {
        // Single fails unless the stub serves exactly one package.
        var package = _stub.GetPackages().Single();
        var id = Guid.NewGuid();
        await _stub.SendAsync(_robot.Id, "StartRunInstanceAsync", new
        {
            id,
            jobId = Guid.NewGuid(),
            name = "echo",
            packageId = package.PackageId,
            packageVersionId = package.VersionId,
            packageVersion = package.Version,
            videoRecordMode = 4,
            arguments = values.Select((v, i) => new { name = "arg" + i, type = "String", defaultValue = v, direction = 0 })
        });
        return id;
    }

    private JobStatus? Status(Guid id) => service.Worker.ServiceCenter.JobService.Get(id.ToString(), true)?.ExecutionState;

    [Fact]
    public async Task StartRunInstance_RunsTheConsolesPackage_AndReportsStartLogsResultVideoAndLogFiles()
    {
        var id = await Start("hello", "world");

        await Seen("ReportStartAsync", id);
        var result = (await Seen("ReportCompletionAsync", id))[0];
        Assert.Equal(0, result.GetProperty("status").GetInt32());
        // The run returns its input arguments uppercased: hello and world come back as HELLO and
        // WORLD.
        Assert.Equal(new[] { "HELLO", "WORLD" }, result.GetProperty("arguments").EnumerateArray().Select(p => p.GetProperty("defaultValue").GetString()));
        // Gathers this run's logs from every bulk report, since they may arrive in several
        // batches.
        var logs = _stub.Calls.Where(p => p.Method == "BulkReportLogsAsync").SelectMany(p => p.Args[0].EnumerateArray()).Where(p => p.GetProperty("runInstanceId").GetGuid() == id);
        Assert.Contains("arg1 = world", logs.Select(p => p.GetProperty("message").GetString()));
        var video = await Seen("UpdateRunInstanceVideoId", id);
        // The second argument of the video update is a file name under the run's folder on the
        // stub, and that file must not be empty.
        Assert.True(new FileInfo(_stub.FilePath($"{id}/{video[1].GetString()}")).Length > 0);
        await Seen("SetRunInstanceLogUploaded", id);
        Assert.NotEmpty(Directory.GetFiles(_stub.FilePath($"{id}/logs")));

        var query = Guid.NewGuid();
        // query is the id that the robot's answer carries, so Seen finds the result page by it.
        await _stub.SendAsync(_robot.Id, "QueryJobLogsAsync", query, new { runInstanceId = id, count = 50, logType = "LogActivity" });
        var page = await Seen("ReportLogsQueryResultAsync", query);
        // The page holds only the two activity logs, in argument order.
        Assert.Equal(new[] { "arg0 = hello", "arg1 = world" }, page[1].EnumerateArray().Select(p => p.GetProperty("message").GetString()));
    }

    [Fact]
    public async Task PauseResumeAndStopFromTheConsole_ReachTheRun_AndTheRunEndsAborted()
    {
        // Twenty step arguments keep the run going long enough to pause, resume and stop it.
        var id = await Start(Enumerable.Repeat("step", 20).ToArray());
        await Seen("ReportStartAsync", id);
        var pause = Guid.NewGuid();

        await _stub.SendAsync(_robot.Id, "PauseRunInstanceSync", new { runInstanceId = id, messageId = pause });
        // The pause answer is found by its messageId.
        Assert.True((await Seen("ReportPauseResultSync", pause))[0].GetProperty("success").GetBoolean());
        await Seen("ReportPausedAsync", id);
        Assert.Equal(JobStatus.Paused, Status(id));
        await _stub.SendAsync(_robot.Id, "ResumeRunInstanceAsync", new { runInstanceId = id });
        await Seen("ReportResumedAsync", id);

        // A stop that names no run instance stops the current one.
        await _stub.SendAsync(_robot.Id, "StopRunInstanceAsync", new { isOnlyStopConsoleJob = true });
        // The stop ends the run with status 3 and leaves the job Aborted.
        Assert.Equal(3, (await Seen("ReportCompletionAsync", id))[0].GetProperty("status").GetInt32());
        Assert.Equal(JobStatus.Aborted, Status(id));
    }

    [Fact]
    public async Task StopOfConsoleRunsOnly_ThatNamesNoRun_LeavesALocalRunGoing()
    {
        var dgs = WorkflowPackageTests.MakePackage(service.Home, "local.dgs", ("project.json", "{\"ProjectName\":\"local\"}"));
        // A local run of a package file in the fixture's home, started outside the console, with
        // ten step arguments.
        var jobId = service.Worker.RunDgsFile(new RunDgsFileRequest(service.User) { DgsPath = dgs, Arguments = Enumerable.Range(0, 10).Select(i => new Argument { Name = "arg" + i, Value = "step", Type = "String" }).ToList() });
        JobStatus? Local() => service.Worker.ServiceCenter.JobService.Get(jobId, true)?.ExecutionState;
        Assert.True(await Until(() => Local() == JobStatus.Running));

        await _stub.SendAsync(_robot.Id, "StopRunInstanceAsync", new { isOnlyStopConsoleJob = true });
        // Waits for either end state, then requires Completed: the console-only stop must not
        // abort the local run.
        Assert.True(await Until(() => Local() is JobStatus.Completed or JobStatus.Aborted));
        Assert.Equal(JobStatus.Completed, Local());
    }

    [Fact]
    public async Task RunEndingWhileTheConsoleIsAway_ItsResultAndVideoAreSentOnceTheRobotHasReconnected()
    {
        var id = await Start("one", "two");
        await Seen("ReportStartAsync", id);
        await _stub.SendAsync(_robot.Id, "DisconnectAsync", new { Reason = "maintenance" });
        Assert.True(await Until(() => !Console.IsConnected));
        // The run finishes while disconnected, and the link is still down afterwards, so its
        // reports must be held.
        Assert.True(await Until(() => Status(id) == JobStatus.Completed));
        Assert.False(Console.IsConnected);

        // These reports arrive only after the robot has reconnected.
        Assert.Equal(0, (await Seen("ReportCompletionAsync", id))[0].GetProperty("status").GetInt32());
        var video = await Seen("UpdateRunInstanceVideoId", id);
        Assert.True(new FileInfo(_stub.FilePath($"{id}/{video[1].GetString()}")).Length > 0);
    }

    [Fact]
    public async Task RunOfARobotActivatedByTheConsole_WithoutAFloatingLicence_DoesNotStart()
    {
        // Activating through the console brings in the floating-licence check, which the stub
        // cannot satisfy.
        service.Worker.Activate(new ActivateRequest(service.User, new ActivateRequestModel(null, null, _robot.ConnectionString, ConsoleVersion.V4, ActivateType.Console, Sku.Enterprise)));
        var id = await Start("one");

        Assert.Equal(2, (await Seen("ReportCompletionAsync", id))[0].GetProperty("status").GetInt32());
        Assert.Equal(JobStatus.Failed, Status(id));
        // The run fails before starting, so no ReportStartAsync ever mentions it, and its job log
        // names NoAvailableFloatingLicense.
        Assert.DoesNotContain(_stub.Calls, p => p.Method == "ReportStartAsync" && p.Args[0].ToString().Contains(id.ToString()));
        Assert.Contains(service.Worker.GetJobLogs(new GetJobLogsRequest(service.User, null) { JobId = id.ToString() }), p => p.Contains(nameof(ErrorCode.NoAvailableFloatingLicense)));
    }
}
