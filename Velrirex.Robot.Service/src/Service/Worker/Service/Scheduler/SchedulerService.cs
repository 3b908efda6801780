using System.Collections.Concurrent;
using Cronos;
using Microsoft.EntityFrameworkCore;
using SharedResources;
using Velrirex.Robot.Common;
using Velrirex.Robot.Common.Enums;
using Velrirex.Robot.Service.Abstractions.Entity;
using Velrirex.Robot.Service.Abstractions.Model;
using Velrirex.Robot.Service.Abstractions.Service.Scheduler;
using Velrirex.Robot.Service.Abstractions.Worker;
using Velrirex.Robot.Service.BL;
using TaskScheduler = Velrirex.Robot.Service.Abstractions.Entity.TaskScheduler;
using EnumLoopType = Velrirex.Robot.Service.Abstractions.Entity.TaskScheduler.TriggerModel.MonthlyTriggerModel.EnumLoopType;

namespace Velrirex.Robot.Service.Worker.Service.Scheduler
{
    /// <summary>
    /// Keeps the task schedulers in the SQLite database "ts" under the user's data folder (the
    /// machine's for a singleton service), each with the next run time its trigger gives. Every
    /// second the due ones run their package as a job, handed to RunJob (the worker's run, behind
    /// the licence check), and the daily internal tasks that are due run.
    /// </summary>
    public class SchedulerService : ServiceBase, ISchedulerService
    {
        private static readonly VelrirexLogger _logger = VelrirexLogger.GetLogger<SchedulerService>();
        private readonly string _connectionString;
        private readonly ConcurrentDictionary<string, DailyTask> _dailyTasks = new();

        private sealed record DailyTask(Action<IServiceCenter> Action, DateTimeOffset NextRunTime);

        public SchedulerService(IServiceCenter center, string sid, UserContext userContext, Autofac.IContainer container, ServiceConfig config) : base(center, sid, userContext, config)
        {
            var dbPath = Config.IsSingleton
                ? center.ConfigService.GetGlobalDbPath(Consts.Database.TaskSchedulerDbFileName)
                : center.ConfigService.GetUserDbPath(sid, Consts.Database.TaskSchedulerDbFileName);
            Directory.CreateDirectory(Path.GetDirectoryName(dbPath));
            _connectionString = $"Data Source={dbPath}";
        }

        public EventHandler OnTaskSchedulerChanged { get; set; }

        /// <summary>
        /// Queues a task scheduler's job and answers its id; set by the worker when it starts.
        /// </summary>
        public Func<BaseInternalJob, string> RunJob { get; set; }

        private TaskSchedulerContext CreateContext() => new TaskSchedulerContext(_connectionString);

        /// <summary>
        /// A failed run of a task scheduler runs again while it has retries left.
        /// </summary>
        public override Task Init()
        {
            using (var context = CreateContext())
            {
                context.Database.EnsureCreated();
            }
            if (ServiceCenter.JobService != null)
            {
                ServiceCenter.JobService.OnRunJobFinallyEvent += job =>
                {
                    var task = job.TaskSchedulerId != 0 && job.ShouldRetry ? Get(job.TaskSchedulerId) : null;
                    if (task != null)
                    {
                        Run(task, job.CurrentRetryCount + 1);
                    }
                };
            }
            Task.Run(async () =>
            {
                while (true)
                {
                    await Task.Delay(TimeSpan.FromSeconds(1));
                    try
                    {
                        RunDue(DateTime.Now);
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex, "task scheduler error");
                    }
                }
            });
            return Task.CompletedTask;
        }

        public async Task<TaskScheduler> Save(TaskScheduler taskScheduler)
        {
            taskScheduler.LastUpdateTime = DateTime.Now;
            taskScheduler.NextRunTime = GetNextRunTime(taskScheduler, taskScheduler.LastUpdateTime);
            using (var context = CreateContext())
            {
                if (taskScheduler.Id == 0)
                {
                    context.Add(taskScheduler);
                }
                else
                {
                    context.Update(taskScheduler);
                }
                await context.SaveChangesAsync();
            }
            OnTaskSchedulerChanged?.Invoke(this, EventArgs.Empty);
            return taskScheduler;
        }

        public TaskScheduler Get(long id)
        {
            using var context = CreateContext();
            return context.TaskSchedulers.FirstOrDefault(p => p.Id == id);
        }

        public List<TaskScheduler> Query()
        {
            using var context = CreateContext();
            return context.TaskSchedulers.OrderBy(p => p.Id).ToList();
        }

        public async Task Delete(long id)
        {
            using (var context = CreateContext())
            {
                await context.TaskSchedulers.Where(p => p.Id == id).ExecuteDeleteAsync();
            }
            OnTaskSchedulerChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The enabled task scheduler that runs first; null when none has a next run time.
        /// </summary>
        public TaskScheduler GetNext()
        {
            using var context = CreateContext();
            return context.TaskSchedulers.Where(p => p.Enabled && p.NextRunTime != null).OrderBy(p => p.NextRunTime).FirstOrDefault();
        }

        public List<TaskScheduler> QueryByPackageVersionId(string packageVersionId)
        {
            using var context = CreateContext();
            return context.TaskSchedulers.Where(p => p.PackageVersionId == packageVersionId).ToList();
        }

        /// <summary>
        /// The task runs first at startAt, then every day at that time.
        /// </summary>
        public Task AddDailyInternalTask(string jobKey, Action<IServiceCenter> action, DateTimeOffset startAt)
        {
            _dailyTasks[jobKey] = new DailyTask(action, startAt);
            return Task.CompletedTask;
        }

        /// <summary>
        /// A due task scheduler runs once, however many runs it missed, and its next run time moves
        /// on from now. The workers of one user share the store, so only the scheduler that moves
        /// the next run time on runs it.
        /// </summary>
        private void RunDue(DateTime now)
        {
            foreach (var (key, task) in _dailyTasks.Where(p => p.Value.NextRunTime <= now))
            {
                _dailyTasks[key] = task with { NextRunTime = task.NextRunTime.AddDays(Math.Floor((now - task.NextRunTime).TotalDays) + 1) };
                Task.Run(() => task.Action(ServiceCenter)).ContinueWith(t => _logger.Error(t.Exception, $"internal task {key} error"), TaskContinuationOptions.OnlyOnFaulted);
            }

            using var context = CreateContext();
            foreach (var task in context.TaskSchedulers.Where(p => p.Enabled && p.NextRunTime <= now).ToList())
            {
                var last = task.NextRunTime;
                var next = GetNextRunTime(task, now);
                if (context.TaskSchedulers.Where(p => p.Id == task.Id && p.NextRunTime == last).ExecuteUpdate(s => s.SetProperty(p => p.NextRunTime, next)) == 0)
                {
                    continue;
                }
                Run(task, 0);
                OnTaskSchedulerChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// With OnRobotBusyAction Cancel a run is dropped while the robot has a job; with Waiting it
        /// waits in the queue. A run that RunJob refuses is recorded as a failed job.
        /// </summary>
        private void Run(TaskScheduler task, int retryCount)
        {
            var job = CreateJob(task.PackageSource, task.PackageId, task.PackageName, task.PackageVersionId, task.PackageVersion, task.RunJobOptions);
            job.TriggeredType = JobTriggeredType.TaskScheduler;
            job.TaskSchedulerId = task.Id;
            job.TaskSchedulerName = task.Name;
            job.OnRobotBusyAction = task.OnRobotBusyAction;
            job.RetryOnFailedCount = task.RetryOnFailedCount;
            job.CurrentRetryCount = retryCount;
            if (task.OnRobotBusyAction == OnRobotBusyActionEnum.Cancel && ServiceCenter.JobService?.Any() == true)
            {
                _logger.Info("task scheduler {0}: the robot is busy, the run is cancelled", task.Name);
                return;
            }
            try
            {
                RunJob(job);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, $"task scheduler {task.Name} run error");
                ServiceCenter.JobService?.AddFailedJob(job, ex);
            }
        }

        /// <summary>
        /// A job that runs a local package version, or a console one, with the given run options.
        /// </summary>
        internal static InternalJob CreateJob(PackageSource source, string packageId, string packageName, string packageVersionId, string packageVersion, RunJobOptions options)
        {
            var job = new InternalJob
            {
                Source = source == PackageSource.Console ? JobSource.OnlineDgs : JobSource.LocalDgs,
                PackageId = packageId,
                PackageName = packageName,
                PackageVersionId = packageVersionId,
                PackageVersion = packageVersion
            };
            job.SetRunOption(options);
            job.RunInLocalRdpSession = options?.RunInLocalRdpSession == true;
            return job;
        }

        /// <summary>
        /// The first run time after now, not before StartTime, and none after EndTime or for a
        /// disabled task scheduler. A cron trigger follows its expression (five fields, or six with
        /// seconds first). The others run on their days at ExecuteTime (or StartTime's time of day):
        /// Once on StartTime's day; Daily every Interval days from StartTime's day; Weekly on the
        /// chosen days of every Interval-th week from StartTime's week; Monthly in every Interval-th
        /// month from StartTime's month, on day Nth (loop Daily), on the Nth DayOfWeek (loop Weekly)
        /// or on StartTime's day of the month.
        /// </summary>
        public static DateTime? GetNextRunTime(TaskScheduler task, DateTime now)
        {
            if (!task.Enabled)
            {
                return null;
            }
            var trigger = task.Trigger ?? new TaskScheduler.TriggerModel();
            DateTime? next = null;
            if (task.TriggerType == TriggerType.Cron)
            {
                var expression = trigger.Cron?.CronExpression ?? string.Empty;
                var cron = CronExpression.Parse(expression, expression.Split(' ', StringSplitOptions.RemoveEmptyEntries).Length == 6 ? CronFormat.IncludeSeconds : CronFormat.Standard);
                next = cron.GetNextOccurrence(new DateTimeOffset(now < task.StartTime ? task.StartTime : now), TimeZoneInfo.Local, now < task.StartTime)?.DateTime;
            }
            else
            {
                var time = trigger.ExecuteTime ?? task.StartTime.TimeOfDay;
                var interval = Math.Max(trigger.Interval, 1);
                var start = task.StartTime.Date;
                var last = task.EndTime ?? now.AddYears(100);
                for (var day = now.Date > start ? now.Date : start; day <= last; day = day.AddDays(1))
                {
                    var at = day + time;
                    if (at >= task.StartTime && at > now && IsRunDay(task.TriggerType, trigger, interval, start, day))
                    {
                        next = at;
                        break;
                    }
                }
            }
            return next > task.EndTime ? null : next;
        }

        private static bool IsRunDay(TriggerType type, TaskScheduler.TriggerModel trigger, int interval, DateTime start, DateTime day) => type switch
        {
            TriggerType.Once => day == start,
            TriggerType.Daily => (day - start).Days % interval == 0,
            TriggerType.Weekly => trigger.Weekly?.DayOfWeeks?.Contains(day.DayOfWeek) == true && (day - start.AddDays(-(int)start.DayOfWeek)).Days / 7 % interval == 0,
            TriggerType.Monthly => ((day.Year - start.Year) * 12 + day.Month - start.Month) % interval == 0 && trigger.Monthly?.LoopType switch
            {
                EnumLoopType.Daily => day.Day == trigger.Monthly.Nth,
                EnumLoopType.Weekly => day.DayOfWeek == trigger.Monthly.DayOfWeek && (day.Day - 1) / 7 + 1 == trigger.Monthly.Nth,
                _ => day.Day == start.Day
            },
            _ => false
        };
    }
}
