/*
 * Tests task scheduling. GetNextRunTime is checked against fixed trigger cases, and a once-only
 * scheduler created through the web API fires a few seconds later. Shortcuts are saved and run
 * over a monitor, and the daily cleanup jobs run directly on a ServiceCenter for the current user.
 * On the service fixture the robot is not activated, so scheduled and shortcut runs end failed or
 * refused. The JobTests part at the end runs a shortcut on the job fixture's unwrapped worker,
 * where it completes.
 */
using System.Net;
using System.Text.Json;
using BraleVex.DataContract.Robot;
using Velrirex.Robot.Common;
using Velrirex.Robot.Service.Abstractions.Model;
using Velrirex.Robot.Service.Abstractions.Service.Scheduler.Dto;
using Velrirex.Robot.Service.Abstractions.Worker;
using Velrirex.Robot.Service.Worker;
using Velrirex.Robot.Service.Worker.ScheduleJob;
using Velrirex.Robot.Service.Worker.Service.Job.Records;
using Velrirex.Robot.Service.Worker.Service.Scheduler;
using Xunit;
using JobStatus = Velrirex.Robot.Service.Abstractions.Model.JobStatus;
using Entity = Velrirex.Robot.Service.Abstractions.Entity;
using Trigger = Velrirex.Robot.Service.Abstractions.Entity.TaskScheduler.TriggerModel;

namespace Velrirex.Robot.Tests;

/// <summary>
/// Task schedulers made through the running service's web API and fired at their time, shortcuts
/// through a monitor, the trigger rules, and the daily internal jobs.
/// </summary>
[Collection("net.tcp")]
public class SchedulerTests(ServiceFixture service) : IClassFixture<ServiceFixture>
{
    /// <summary>
    /// Every trigger case is computed from this same fixed moment.
    /// </summary>
    private static readonly DateTime Now = new(2025, 1, 15, 10, 0, 0); // a Wednesday

    private static Entity.TaskScheduler Scheduler(Entity.TriggerType type, string start, Trigger trigger = null, string end = null) =>
        new() { TriggerType = type, StartTime = DateTime.Parse(start), EndTime = end == null ? null : DateTime.Parse(end), Trigger = trigger };

    /// <summary>
    /// Once gives its own time, 30 s after Now. Daily every 2 days from 9:00 five days before gives
    /// runs on the start day and every second day after, so the first run after Now falls the next
    /// day. Weekly every 2 weeks on Monday at the 8:00 ExecuteTime counts weeks from the start's
    /// week, so it skips the Monday just after Now and lands on the one after.
    /// </summary>
    public static TheoryData<Entity.TaskScheduler, DateTime?> Triggers => new()
    {
        { Scheduler(Entity.TriggerType.Once, "2025-01-15 10:00:30"), new DateTime(2025, 1, 15, 10, 0, 30) },
        { Scheduler(Entity.TriggerType.Daily, "2025-01-10 09:00", new Trigger { Interval = 2 }), new DateTime(2025, 1, 16, 9, 0, 0) },
        { Scheduler(Entity.TriggerType.Weekly, "2025-01-01 07:00", new Trigger { Interval = 2, ExecuteTime = TimeSpan.FromHours(8), Weekly = new() { DayOfWeeks = [DayOfWeek.Monday] } }), new DateTime(2025, 1, 27, 8, 0, 0) },
        { Scheduler(Entity.TriggerType.Monthly, "2025-01-01 07:00", new Trigger { Monthly = new() { LoopType = Trigger.MonthlyTriggerModel.EnumLoopType.Daily, Nth = 3 } }), new DateTime(2025, 2, 3, 7, 0, 0) },
        { Scheduler(Entity.TriggerType.Monthly, "2024-12-01 07:00", new Trigger { Monthly = new() { LoopType = Trigger.MonthlyTriggerModel.EnumLoopType.Weekly, Nth = 2, DayOfWeek = DayOfWeek.Tuesday } }), new DateTime(2025, 2, 11, 7, 0, 0) },
        { Scheduler(Entity.TriggerType.Cron, "2025-01-01", new Trigger { Cron = new() { CronExpression = "0 30 9 * * ?" } }), new DateTime(2025, 1, 16, 9, 30, 0) },
        { Scheduler(Entity.TriggerType.Daily, "2025-01-01 09:00", end: "2025-01-15 09:30"), null },
    };

    [Theory]
    [MemberData(nameof(Triggers))]
    public void Trigger_GivesTheNextRunTime(Entity.TaskScheduler task, DateTime? next)
    {
        // Monthly on day 3 has already passed this month, so the next run is day 3 of next month.
        // The second Tuesday has passed too, so the next is next month's second Tuesday. The cron
        // fires daily at 9:30, which is past for today, so the next run is tomorrow. A daily
        // trigger whose end is at 9:30 today has no run left and gives null.
        Assert.Equal(next, SchedulerService.GetNextRunTime(task, Now));
    }

    /// <summary>
    /// At its time the task's run meets the licence check, which refuses it: the refusal is the
    /// job record of a failed run under the task's name, pushed to the user's monitor with the
    /// next task scheduler, which the task is no longer.
    /// </summary>
    [Fact]
    public async Task WebApi_OnceTaskScheduler_IsListedWithItsNextRunTime_RunsBehindTheLicenceCheckAndEnds()
    {
        var monitor = service.Monitor(out var monitorId);
        await monitor.MonitorInitV3(monitorId, new MonitorInitRequest());
        var pushes = new List<string>();
        void Pushed(string push) { lock (pushes) pushes.Add(push); }
        monitor.OnReportJobStatusEvent += p => Pushed("status " + p.JobRecord?.Status);
        monitor.OnJobRecordUpdateReceivedEvent += () => Pushed("record");
        monitor.OnProxySetNextRunTaskSchedulerEvent += p => Pushed("next " + p?.Name);
        // The task is due three seconds from now, which is long enough to see its next run time
        // listed before it fires.
        var at = DateTime.Now.AddSeconds(3);
        var (status, body) = await service.Call(HttpMethod.Post, "taskschedulers", JsonSerializer.Serialize(new { name = "once", packageName = "flow", packageVersionId = "v1", packageSource = 1, triggerType = 1, startTime = at, enabled = true }));
        Assert.Equal(HttpStatusCode.OK, status);
        var id = body.GetProperty("result").GetProperty("id").GetInt64();

        DateTime? Next() => service.Call(HttpMethod.Get, "taskschedulers").Result.Body.GetProperty("result").EnumerateArray()
            .Single(p => p.GetProperty("id").GetInt64() == id).TryGetProperty("nextRunTime", out var next) ? next.GetDateTime() : null;
        JsonElement Record() => service.Call(HttpMethod.Get, "jobs?limit=50").Result.Body.GetProperty("result").EnumerateArray()
            .FirstOrDefault(p => p.GetProperty("taskSchedulerId").GetInt64() == id);
        Assert.Equal(at, Next());
        // Polls up to 50 times at 200 ms, about 10 s, for a job record carrying this scheduler's
        // id.
        for (var i = 0; i < 50 && Record().ValueKind != JsonValueKind.Object; i++) await Task.Delay(200);
        // Once the task has fired, its listing no longer has a nextRunTime.
        Assert.Null(Next());
        var record = Record();
        Assert.Equal(("once", (int)JobStatus.Failed), (record.GetProperty("taskSchedulerName").GetString(), record.GetProperty("status").GetInt32()));
        var logs = await service.Call(HttpMethod.Get, $"jobs/{record.GetProperty("jobId").GetString()}/logs");
        Assert.Contains("The robot is not activated yet.", logs.Body.GetProperty("result").GetString());
        // A push with a null scheduler gives "next " because p?.Name concatenates as empty. So the
        // list must include one push naming this task and one naming none.
        bool Seen() { lock (pushes) return new[] { "status Failed", "record", "next once", "next " }.All(pushes.Contains); }
        for (var i = 0; i < 50 && !Seen(); i++) await Task.Delay(100);
        // Disconnects before asserting, so a failed check still releases the monitor.
        monitor.ConnectionAdapter.DisConnect();
        Assert.True(Seen(), string.Join(", ", pushes));
    }

    [Fact]
    public async Task Monitor_SavedShortcut_IsReadBackAndItsRunMeetsTheLicenceCheck()
    {
        var monitor = service.Monitor(out var id);
        try
        {
            var saved = (await monitor.SaveShortcutAsync(id, new ProxySaveShortcutRequest { Name = "short", PackageName = "flow", PackageVersionId = "v1", PackageSource = PackageSource.Local, RunOptions = new RunJobOptionDto { IsNeedScreenshot = true } })).Result;
            var read = (await monitor.GetShortcutAsync(id, new ProxyGetShortcutRequest { Id = saved.Id })).Result;
            Assert.Equal(("short", "flow", true), (read.Name, read.PackageName, read.RunOptions.IsNeedScreenshot));

            var run = await monitor.ExecuteShortcutAsync(id, new ProxyExecuteShortcutRequest { Id = saved.Id });
            // The saved shortcut reads back intact, but running it meets the licence check and
            // answers code 33001.
            Assert.Equal(33001, run.ErrorCode);
        }
        finally
        {
            monitor.ConnectionAdapter.DisConnect();
        }
    }

    private static string OldFile(string path, int days)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, "x");
        // Backdates the file's last write time by the given number of days, which is what the
        // age-based cleanup measures.
        File.SetLastWriteTime(path, DateTime.Now.AddDays(-days));
        return path;
    }

    [Fact]
    public async Task DailyJobs_ClearRecordsOverTheLimit_AndDeleteLogsVideosAndDbLogsPastTheirAge()
    {
        var center = new ServiceCenter(null, new UserContext(Environment.UserName), null);
        await center.JobRecordService.Init();
        using var records = new JobRecordContext($"Data Source={center.ConfigService.GetUserDbPath(null, Consts.Database.JobRecordDbFileName)}");
        // Fills the record table to exactly MaxJobRecordCount with jobs named old0 upward in
        // insertion order.
        records.JobRecords.AddRange(Enumerable.Range(0, Consts.MaxJobRecordCount).Select(i => new Entity.JobRecord { JobId = "old" + i, ExecutorExitCode = 0, TaskSchedulerId = 0 }));
        records.SaveChanges();
        center.ConfigService.SaveUserConfig(new UserConfigModel { EnableLogStorageByDay = true, EnableVideoStorageByDay = true, LogStorageMaxDay = 3, VideoStorageMaxDay = 3 });
        var logs = Path.Combine(Environment.GetEnvironmentVariable("HOME"), PathInfos.RelativeUserRobotPath, PathInfos.RelativeJobLogPath, "local", "flow");
        var uploader = Path.Combine(Environment.GetEnvironmentVariable("HOME"), PathInfos.RelativeUserRobotPath, Consts.UploaderFolder);
        // Logs and videos four days old are past the three-day limits. The uploader's log.dat
        // files at 31 days and at 0 days with an "uploaded" marker beside it are expected gone.
        string[] gone = [OldFile(Path.Combine(logs, "1", "job.log"), 4), OldFile(Path.Combine(logs, "1", "job.mp4"), 4), OldFile(Path.Combine(uploader, "a", "log.dat"), 31), OldFile(Path.Combine(uploader, "b", "log.dat"), 0)];
        OldFile(Path.Combine(uploader, "b", "uploaded"), 0);
        // Logs and videos two days old and an uploader log.dat 29 days old, with no marker, must
        // survive.
        string[] kept = [OldFile(Path.Combine(logs, "2", "job.log"), 2), OldFile(Path.Combine(logs, "2", "job.mp4"), 2), OldFile(Path.Combine(uploader, "c", "log.dat"), 29)];

        new ClearJobRecordJob("k", center).Execute();
        // Clearing leaves JobRecordCountThreshold records. The record at index
        // JobRecordLimitCleanCount - 1 is gone, while the last one inserted remains.
        Assert.Equal(Consts.JobRecordCountThreshold, records.JobRecords.Count());
        var (oldest, newest) = ("old" + (Consts.JobRecordLimitCleanCount - 1), "old" + (Consts.MaxJobRecordCount - 1));
        Assert.Equal((null, newest), (center.JobRecordService.Get(oldest)?.JobId, center.JobRecordService.Get(newest)?.JobId));

        new ClearLogVideoJob(new UserContext(Environment.UserName), "k", center, null).Execute();
        new JobDbLogCleaner(new UserContext(Environment.UserName), "k", center, null).Execute();
        // Deletion may finish after Execute returns, so existence is polled for up to 5 s before
        // asserting.
        for (var i = 0; i < 50 && gone.Any(File.Exists); i++) await Task.Delay(100);
        Assert.All(gone, p => Assert.False(File.Exists(p), p));
        Assert.All(kept, p => Assert.True(File.Exists(p), p));
    }
}

/// <summary>Shortcuts past the licence check, on the running service of the job tests.</summary>
public partial class JobTests
{
    [Fact]
    public async Task Shortcut_PastTheLicenceCheck_RunsItsPackageVersionToCompleted()
    {
        var publish = JsonSerializer.Serialize(new { name = "short", version = "1.0.0", filePath = Dgs("short"), publishUser = "tester" });
        var versionId = (await Call(HttpMethod.Post, "packages", publish)).Body.GetProperty("result").GetString();
        // Saved on the unwrapped worker, so no licence check applies to the save or to the run.
        var saved = await service.Worker.SaveShortcutAsync(new SaveShortcutRequest(service.User, null) { Name = "short", PackageName = "short", PackageVersionId = versionId, PackageVersion = "1.0.0", PackageSource = Entity.PackageSource.Local });

        var jobId = await service.Worker.ExecuteShortcutAsync(new ExecuteShortcutRequest(service.User, null) { Id = saved.Id });
        // The completed record carries the name "short", which here is both the shortcut's name
        // and its package's name.
        Assert.Equal("short", (await Record(jobId, JobStatus.Completed)).GetProperty("name").GetString());
    }
}
