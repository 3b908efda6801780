/*
 * Keeps one user's job queue and runs it. Add puts a job in the locked _jobs list and releases a
 * semaphore. The PickUp loop, started by Start, then takes the waiting job with the highest
 * priority and awaits Execute before it takes the next one. Execute takes a floating licence,
 * exports the package into a per-job temp folder, builds a runner and records it in _runners, then
 * waits for the executor to exit and sets the final state. Abort, Pause and Resume find a live
 * executor through _runners. Status changes go through SetJobStatus, which writes the job record,
 * and through the events that Start wires to the monitors and to the console.
 */
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Diagnostics;
using Newtonsoft.Json;
using SharedResources;
using Velrirex.Robot.Common;
using Velrirex.Robot.Common.Enums;
using Velrirex.Robot.Platform.Factory;
using Velrirex.Robot.Service.Abstractions.CommonDto;
using Velrirex.Robot.Service.Abstractions.Controller.Client.Dto;
using Velrirex.Robot.Service.Abstractions.Controller.Client.Interface;
using Velrirex.Robot.Service.Abstractions.Model;
using Velrirex.Robot.Service.Abstractions.Service.Dto;
using Velrirex.Robot.Service.Abstractions.Worker;
using Velrirex.Robot.Service.Abstractions.Worker.Console.Dto;
using Velrirex.Robot.Service.Abstractions.Worker.Job;
using Velrirex.Robot.Service.Abstractions.Worker.Job.Dto;
using Velrirex.Robot.Service.Base;
using Velrirex.Robot.Service.Worker.Service.Job.PackageRunner;
using Velrirex.Robot.Workflow.Package;
using Runner = Velrirex.Robot.Service.Worker.Service.Job.PackageRunner.PackageRunner;

namespace Velrirex.Robot.Service.Worker.Service.Job
{
    /// <summary>
    /// One user's jobs: they wait in the order they were added, priority first, and run one at a
    /// time in the executor; their state, logs and results follow what the executor reports, and
    /// every change of state is written to the job records and told to the user's monitors.
    /// </summary>
    public class JobService : ServiceBase, IJobService
    {
        /// <summary>
        /// One logger shared by every JobService instance. It holds service-level errors, not the
        /// per-job log lines.
        /// </summary>
        private static readonly VelrirexLogger _logger = VelrirexLogger.GetLogger<JobService>();
        /// <summary>
        /// Holds the waiting and active jobs. It is only read or changed under lock(_jobs). A job
        /// leaves it in Execute's finally block, or when Abort cancels it while it still waits.
        /// </summary>
        private readonly List<BaseInternalJob> _jobs = new();
        /// <summary>
        /// Holds the runner for each job, keyed by JobId. A runner is added at the end of Prepare
        /// and removed in Execute's finally block, so only jobs with a built executor can be
        /// stopped, paused or force-killed through it.
        /// </summary>
        private readonly ConcurrentDictionary<string, IPackageRunner> _runners = new();
        /// <summary>
        /// Starts at zero and is released once per accepted job. PickUp drains the whole queue on
        /// each wake-up, so later releases for jobs already run produce an empty pass.
        /// </summary>
        private readonly SemaphoreSlim _jobAdded = new(0);
        /// <summary>
        /// Set by Start. Notify and every runner call it again for each use, so the current caller
        /// is reached; until Start sets it, Notify only logs an error.
        /// </summary>
        private Func<IClientControllerCaller> _callerResolver;

        public event Action<BaseInternalJob> OnJobPreparingEvent;
        public event Action<BaseInternalJob> OnJobRunningEvent;
        public event Action<BaseInternalJob, Exception> OnRunJobExceptionEvent;
        public event Action<BaseInternalJob> OnRunJobCompletingEvent;
        public event Action<BaseInternalJob> OnRunJobCompletedEvent;
        public event Action<BaseInternalJob> OnRunJobFinallyEvent;
        /// <summary>
        /// Carries the job, its old status and its new status. SetJobStatus raises it only on a
        /// real change. Execute raises it by hand for the move to Preparing, because NextJob sets
        /// that state directly.
        /// </summary>
        public event Action<BaseInternalJob, JobStatus, JobStatus> OnJobStatusChangedEvent;

        /// <summary>
        /// Sid is the user whose profile, temp folder and name are the defaults for each job this
        /// service runs.
        /// </summary>
        public JobService(IServiceCenter center, string sid, UserContext userContext, Autofac.IContainer container, ServiceConfig config) : base(center, sid, userContext, config)
        {
        }

        /// <summary>
        /// No job survives a restart of the service: the records of those left unfinished end
        /// cancelled.
        /// </summary>
        public override Task Init()
        {
            // When no record service is present, nothing is cancelled.
            ServiceCenter.JobRecordService?.BatchCancelJobRecord();
            return Task.CompletedTask;
        }

        public void Start(Func<IClientControllerCaller> resolver)
        {
            _callerResolver = resolver;
            // Every status change sends the whole job, converted to a JobModel, to the monitors.
            OnJobStatusChangedEvent += (job, _, _) => Notify(p => p.ReportJobStatus(new ReportJobStatusRequest { JobModel = job.To<JobModel>() }));
            // When a run ends, or a waiting job is cancelled, a console job's end is reported
            // without being awaited. A failure there is only logged by the continuation.
            OnRunJobFinallyEvent += job =>
            {
                if (job.IsConsolePackage && ServiceCenter.ConsoleCommunicationService != null)
                {
                    ReportJobEndToConsole(job).ContinueWith(t => _logger.Error(t.Exception, "report job end to console error"), TaskContinuationOptions.OnlyOnFaulted);
                }
            };
            if (ServiceCenter.JobRecordService != null)
            {
                // Changes to job records, such as the batch cancel done in Init, also reach the
                // monitors.
                ServiceCenter.JobRecordService.OnJobRecordUpdatedEvent += () => Notify(p => p.NoticeJobRecordUpdated());
            }
            // The loop never returns. It runs on the thread pool for the life of the service.
            Task.Run(PickUp);
        }

        /// <summary>
        /// Errors in resolving the caller or in pushing to it are logged and swallowed, so a
        /// monitor failure never breaks a job's run or a status change.
        /// </summary>
        private void Notify(Action<IClientControllerCaller> push)
        {
            try
            {
                push(_callerResolver());
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "notify monitor error");
            }
        }

        #region Queue
        /// <summary>
        /// A job gets this user's sid and its log folder (per source, package and version), and
        /// waits.
        /// </summary>
        public bool Add(BaseInternalJob job)
        {
            // Fill runs before the duplicate check, so a rejected job is still given its sid, user
            // name and log folder.
            Fill(job);
            job.AddedTime = DateTime.Now;
            lock (_jobs)
            {
                // If a job with the same JobId is already held, it is not queued. Its status stays
                // as it was and the semaphore is not released.
                if (_jobs.Any(p => p.JobId == job.JobId))
                {
                    return false;
                }
                _jobs.Add(job);
            }
            // The status is set outside the lock. This writes the job record and tells the
            // monitors the job is waiting.
            SetJobStatus(job, JobStatus.InWaitingQueue, true);
            _jobAdded.Release();
            return true;
        }

        private void Fill(BaseInternalJob job)
        {
            // The ??= operators keep any values the caller already set, so Fill can run more than
            // once without overwriting.
            job.AsUserSid ??= Sid;
            job.ExecuteWindowsUserName ??= PlatformFactory.UserManager.GetUserNameByUid(Sid);
            // For example, a Console job and an OnlineDgs job share the console log folder. Any
            // source not listed falls back to the Dgs folder.
            var folderName = job.Source switch
            {
                JobSource.LocalDgs => Consts.LocalPackageLogFolderName,
                JobSource.OnlineDgs or JobSource.Console => Consts.ConsolePackageLogFolderName,
                JobSource.Marketplace => Consts.MarketPackageLogFolderName,
                _ => Consts.DgsLogFolderName
            };
            // A job without a package version logs under the default version folder name.
            job.PackageLogFolder ??= PlatformFactory.UserManager.GetUserProfileJobLogPath(Sid, folderName, job.Name, job.PackageVersion ?? Consts.DefaultVersionFolderName);
        }

        /// <summary>
        /// Records a job that failed before it could be queued. It never enters _jobs or an
        /// executor, but it gets a start time, its exception message in its log, and a Failed
        /// record.
        /// </summary>
        public void AddFailedJob(BaseInternalJob failedJob, Exception failedException, DateTime? startTime = null)
        {
            Fill(failedJob);
            failedJob.TrySetJobStartTime(startTime ?? DateTime.Now);
            WriteJobLog(failedJob, LogLevel.Error, failedException.Message);
            SetJobStatus(failedJob, JobStatus.Failed, true);
        }

        /// <summary>
        /// Returns false when the job is not held. Execute calls this in its finally block, after
        /// Abort may already have removed a cancelled job.
        /// </summary>
        public bool Remove(BaseInternalJob job)
        {
            lock (_jobs)
            {
                return _jobs.Remove(job);
            }
        }

        /// <summary>
        /// Each wake-up drains every waiting job in turn. Because Execute is awaited, jobs from
        /// this loop never overlap.
        /// </summary>
        private async Task PickUp()
        {
            while (true)
            {
                await _jobAdded.WaitAsync();
                BaseInternalJob job;
                while ((job = NextJob()) != null)
                {
                    await Execute(job);
                }
            }
        }

        /// <summary>
        /// Taken out of the queue under the lock, so that a cancel cannot take it at the same time.
        /// </summary>
        private BaseInternalJob NextJob()
        {
            lock (_jobs)
            {
                // Highest Priority comes first, and ties go to the earliest AddedTime. For
                // example, with A at priority 1 added first, C at priority 2 added second and B at
                // priority 2 added third, the order is C, B, A.
                var job = _jobs.Where(p => p.ExecutionState == JobStatus.InWaitingQueue).OrderByDescending(p => p.Priority).ThenBy(p => p.AddedTime).FirstOrDefault();
                if (job != null)
                {
                    // The state is changed inside the same lock that Abort uses, so a waiting job
                    // is either cancelled there or taken here, never both. Jobs already Preparing
                    // or Running are skipped.
                    job.ExecutionState = JobStatus.Preparing;
                }
                return job;
            }
        }
        #endregion

        #region Run
        /// <summary>
        /// Exports the package into the job's temporary folder, starts the executor and follows it
        /// to its end: a stopped job, or one past its timeout, ends aborted, and otherwise
        /// the exit code of the workflow result (or of the executor) tells success from failure.
        /// </summary>
        private async Task Execute(BaseInternalJob job)
        {
            // Each job has its own folder under the user's temp job path, named by its JobId. The
            // finally block deletes it.
            var folder = Path.Combine(PlatformFactory.UserManager.GetTempJobPath(Sid), job.JobId);
            // This becomes true only when the licence was actually acquired, so the finally block
            // releases only a quota it holds.
            var quota = false;
            try
            {
                job.TrySetJobStartTime(DateTime.Now);
                ServiceCenter.JobRecordService?.UpsertRecord(job);
                OnJobStatusChangedEvent?.Invoke(job, JobStatus.InWaitingQueue, JobStatus.Preparing);
                OnJobPreparingEvent?.Invoke(job);
                // A robot activated by a console runs only on the floating licence it is granted.
                if (!(quota = await ServiceCenter.ActivateService.AcquireQuota(CancellationToken.None)))
                {
                    // Without a licence, the error code's name becomes the job's log message, and
                    // the catch block ends the job as Failed, or as Aborted if it was already
                    // stopped.
                    throw new InvalidOperationException(ErrorCode.NoAvailableFloatingLicense.ToString());
                }
                var runner = await Prepare(job, folder);
                // A job stopped while it was being prepared never starts its executor. The
                // exception sends it to the catch block, which ends it as Aborted.
                if (job.Abort)
                {
                    throw new OperationCanceledException();
                }
                var info = await runner.Run();
                // If the job was stopped between Run returning and this check, the runner is told
                // to stop. The exit is then awaited as usual.
                if (job.Abort)
                {
                    runner.Stop();
                }
                SetJobStatus(job, JobStatus.Running, true);
                OnJobRunningEvent?.Invoke(job);

                // A timeout applies only when CheckTimeout is set and TimeoutTimeSpan is positive.
                // For example, with a 30-minute limit and an executor that runs 45 minutes, the
                // delay wins the race at 30 minutes and the job is aborted.
                var timedOut = job.CheckTimeout && job.TimeoutTimeSpan is TimeSpan timeout && timeout > TimeSpan.Zero
                    && await Task.WhenAny(info.ProcessWaitTask, Task.Delay(timeout)) != info.ProcessWaitTask;
                if (timedOut)
                {
                    Abort(job.JobId, "timeout");
                }
                // The process exit is always awaited, even after a timeout or an abort. Ending the
                // process is left to runner.Stop and CheckExecutorExitCompletely.
                job.ExecutorProcessExitCode = await info.ProcessWaitTask;
                // An exit code reported through SetJobExecuteResult takes precedence over the
                // process's own exit code.
                if (!job.IsResultRecived)
                {
                    job.ExecutorExitCode = job.ExecutorProcessExitCode;
                }
                // The video decision uses the final exit code and abort flag, so it must run after
                // both are known.
                await KeepVideo(job, runner);
                OnRunJobCompletingEvent?.Invoke(job);
                // An abort wins over any exit code. Otherwise exit code 0 means Completed and any
                // other code means Failed.
                SetJobStatus(job, job.Abort ? JobStatus.Aborted : job.ExecutorExitCode == 0 ? JobStatus.Completed : JobStatus.Failed, true);
                OnRunJobCompletedEvent?.Invoke(job);
            }
            catch (Exception ex)
            {
                // This catches any failure: no licence, download, export, runner start or
                // cancellation. The message goes to the job's own log as well as the service log.
                _logger.Error(ex, "run job error");
                WriteJobLog(job, LogLevel.Error, ex.Message);
                SetJobStatus(job, job.Abort ? JobStatus.Aborted : JobStatus.Failed, true);
                OnRunJobExceptionEvent?.Invoke(job, ex);
            }
            finally
            {
                // The cleanup order is: free the licence, drop the job from the queue and the
                // runner map, delete the folder, release the logger, and only then raise the event
                // that starts the console report.
                if (quota)
                {
                    await ServiceCenter.ActivateService.ReleaseQuota(CancellationToken.None);
                }
                Remove(job);
                _runners.TryRemove(job.JobId, out _);
                // An IOException, such as a file still open in the folder, leaves the folder in
                // place instead of failing the cleanup.
                try
                {
                    Directory.Delete(folder, true);
                }
                catch (IOException)
                {
                }
                job.ReleaseLogger();
                OnRunJobFinallyEvent?.Invoke(job);
            }
        }

        /// <summary>
        /// The package comes from the local store for LocalDgs jobs, or is downloaded from the
        /// console as JobId.dgs when IsNeedDownloadDgs is set. ProjectFolder jobs skip loading and
        /// exporting a package.
        /// </summary>
        private async Task<IPackageRunner> Prepare(BaseInternalJob job, string folder)
        {
            Directory.CreateDirectory(folder);
            if (job.Source == JobSource.LocalDgs)
            {
                job.PackageFilePath = await ServiceCenter.LocalPackageService.SaveToFileById(job.PackageVersionId, folder, job.JobId);
            }
            else if (job.IsNeedDownloadDgs)
            {
                job.PackageFilePath = Path.Combine(folder, job.JobId + ".dgs");
                await ServiceCenter.ConsoleCommunicationService.DownloadDgs(new DownloadDgsRequest { PackageId = job.PackageId, PackageVersionId = job.PackageVersionId, SaveTo = job.PackageFilePath, CustomProperties = job.CustomProperties });
            }
            if (job.Source != JobSource.ProjectFolder)
            {
                using var package = ZipPackageModel.Load(job.PackageFilePath);
                job.PackageType = package.Type;
                // A RunAsAdmin value already set on the job wins over the package's setting.
                job.RunAsAdmin ??= package.IsRunAsAdmin;
                job.WorkflowPath = Path.Combine(folder, "project");
                package.Export(job.WorkflowPath);
            }

            // Culture and error-screenshot settings are read from the user config as it stands
            // when the job is prepared.
            var config = ServiceCenter.ConfigService.UserConfig;
            var runner = new Runner(() => _callerResolver());
            runner.Init(job);
            runner.SetRunAsAdmin(job.RunAsAdmin);
            runner.SetCulture(config.CULTURE_NAME);
            runner.SetEnableErrorLogScreenshot(config.EnableErrorLogScreenshot);
            // The second argument is a file path inside the job folder, passed to the runner
            // together with the arguments.
            runner.SetArgument(job.Arguments, Path.Combine(folder, Consts.Job.LargeArgumentsFileName));
            // Console markets are queried only when the package needs a console dependency.
            if (runner.CheckHasConsoleDependency())
            {
                runner.SetConsoleDependency(await ServiceCenter.ConsoleCommunicationService.QueryConsoleMarkets(job));
            }
            if (job.EnableRecord)
            {
                runner.SetupOldVideoRecord(Path.Combine(job.LogPath, $"{job.JobId}.mp4"));
            }
            // The runner is registered only after it is fully set up, so Pause, Resume and Abort
            // never reach a half-built runner. An abort during preparation is caught by the Abort
            // check in Execute instead.
            _runners[job.JobId] = runner;
            return runner;
        }

        /// <summary>
        /// Waits for the recorder to finish the video, then keeps it only for the executions its
        /// record type names.
        /// </summary>
        private static async Task KeepVideo(BaseInternalJob job, IPackageRunner runner)
        {
            // Only the concrete runner with a recorder task has a video to handle. Any other
            // runner skips this step.
            if (runner is not Runner { RecorderWaitTask: { } recording })
            {
                return;
            }
            // Waits at most DefaultExecutorTimeout seconds, then goes on even if the recorder has
            // not finished.
            await Task.WhenAny(recording, Task.Delay(TimeSpan.FromSeconds(Consts.DefaultExecutorTimeout)));
            var succeeded = !job.Abort && job.ExecutorExitCode == 0;
            // For example, with ExecutionSucceeded and a failed or aborted run, the file is
            // deleted. With ExecutionFailed and a run that exited 0 without abort, the file is
            // also deleted. Any other record type keeps the file.
            if (job.VideoRecordType == JobVideoRecordType.ExecutionSucceeded && !succeeded || job.VideoRecordType == JobVideoRecordType.ExecutionFailed && succeeded)
            {
                File.Delete(job.RecordVideoPath);
            }
        }

        /// <summary>
        /// A console job's end goes back to the console: its video where the run's report mode
        /// asks for it (uploaded before the result, or after it to a console that takes the
        /// video's id later), its result and its log files.
        /// </summary>
        private async Task ReportJobEndToConsole(BaseInternalJob job)
        {
            var console = ServiceCenter.ConsoleCommunicationService;
            // The video is reported only if the file still exists and the mode matches the final
            // state. Abort mode covers both Aborted and Cancelled, and any mode not listed always
            // reports.
            var video = File.Exists(job.RecordVideoPath) && job.VideoReportMode switch
            {
                VideoReportMode.Never => false,
                VideoReportMode.Success => job.ExecutionState == JobStatus.Completed,
                VideoReportMode.Failure => job.ExecutionState == JobStatus.Failed,
                VideoReportMode.Abort => job.ExecutionState is JobStatus.Aborted or JobStatus.Cancelled,
                _ => true
            };
            // A console that takes the video later gets the result first and the video id
            // afterwards. Otherwise the video is uploaded first, so its id is carried in the
            // result.
            var videoLater = console.SupportUploadVideoAsync;
            if (video && !videoLater)
            {
                job.VideoFileId = await console.UploadVideoFile(job.JobId, job.RecordVideoPath);
            }
            await console.ReportJobResult(new JobResult(job));
            // If the upload returns no id, the job's video result is not updated.
            if (video && videoLater && await console.UploadVideoFile(job.JobId, job.RecordVideoPath) is { } videoId)
            {
                await console.UpdateJobVideoResultAsync(job.JobId, videoId);
            }
            // Log files are handed off last, after the result and any video.
            console.TriggerJobLogFileUpload(Sid, job);
        }

        /// <summary>
        /// With updateDb, the record is written even when the status is unchanged. The change event
        /// fires only when the status really changes.
        /// </summary>
        public void SetJobStatus(BaseInternalJob job, JobStatus jobStatus, bool updateDb = false)
        {
            var oldStatus = job.ExecutionState;
            job.ExecutionState = jobStatus;
            if (updateDb)
            {
                ServiceCenter.JobRecordService?.UpsertRecord(job);
            }
            if (oldStatus != jobStatus)
            {
                OnJobStatusChangedEvent?.Invoke(job, oldStatus, jobStatus);
            }
        }

        /// <summary>
        /// A result for a job that is no longer held is dropped. Otherwise its exit code becomes
        /// the one Execute judges the run by, and the result is written as JSON over the job's
        /// default result file.
        /// </summary>
        public void SetJobExecuteResult(string jobId, JobExecuteResult result)
        {
            var job = Get(jobId);
            if (job == null)
            {
                return;
            }
            job.ExecutorExitCode = result.ExitCode;
            job.OutputResult = new JobOutputResult(result);
            job.IsResultRecived = true;
            File.WriteAllText(job.DefaultJobResultFilePath, JsonConvert.SerializeObject(job.OutputResult));
        }

        /// <summary>
        /// Falls back to the stored record for jobs that have already left the queue.
        /// </summary>
        public JobOutputResult? GetJobOutputResult(string jobId) => Get(jobId, true)?.OutputResult;
        #endregion

        #region Stop, pause, resume
        /// <summary>
        /// A waiting job is cancelled at once; a running one is told to end, and its executor is
        /// killed if it has not ended in time.
        /// </summary>
        public void Abort(string jobId, string? abortReason = null, string? abortBy = null)
        {
            // Only jobs still held can be aborted. A finished job is ignored, because the lookup
            // does not read records.
            var job = Get(jobId);
            if (job == null)
            {
                return;
            }
            bool waiting;
            lock (_jobs)
            {
                // The state check and the removal share a lock with NextJob, so a waiting job is
                // cancelled here only if PickUp has not already taken it.
                waiting = job.ExecutionState == JobStatus.InWaitingQueue && _jobs.Remove(job);
            }
            job.Stop();
            job.AbortedBy = abortBy;
            job.ResultMessage = abortReason;
            if (waiting)
            {
                SetJobStatus(job, JobStatus.Cancelled, true);
                // A cancelled job never reaches Execute, so its finally event is raised here to
                // trigger the console report.
                OnRunJobFinallyEvent?.Invoke(job);
                return;
            }
            // A job being prepared or run is marked Aborting, and a force-kill check is scheduled.
            // It stays in the queue until Execute's finally block removes it.
            SetJobStatus(job, JobStatus.Aborting, true);
            CheckExecutorExitCompletely(job);
            if (_runners.TryGetValue(jobId, out var runner))
            {
                runner.Stop();
            }
        }

        public void AbortAll(string reason)
        {
            // Walks a snapshot of the queue. Waiting jobs are cancelled and active jobs are
            // aborted, each with the same reason.
            foreach (var job in GetRunningList())
            {
                Abort(job.JobId, reason);
            }
        }

        /// <summary>
        /// Cancels the jobs in the statuses asked for; without statuses, every job.
        /// </summary>
        public Task BatchCancel(BatchCancelJobRequest req, string abortReason = null, string abortBy = null)
        {
            // With a null Status, the comparison null != false holds, so every job is cancelled.
            // With Status set to [InWaitingQueue], only waiting jobs are cancelled.
            foreach (var job in GetRunningList().Where(p => req.Status?.Contains(p.ExecutionState) != false))
            {
                Abort(job.JobId, abortReason, abortBy);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// After DefaultExecutorTimeout seconds, the executor process is killed by its id if the
        /// job still runs and its runner is still registered and alive. Any error, such as a
        /// process that is already gone, is only logged.
        /// </summary>
        public void CheckExecutorExitCompletely(BaseInternalJob job)
        {
            Task.Run(async () =>
            {
                await Task.Delay(TimeSpan.FromSeconds(Consts.DefaultExecutorTimeout));
                if (job.IsRunning && _runners.TryGetValue(job.JobId, out var runner) && runner.IsAlive())
                {
                    _logger.Warn("executor of job {0} did not end, killing it", job.JobId);
                    Process.GetProcessById(job.ExecutorProcessId.Value).Kill();
                }
            }).ContinueWith(t => _logger.Error(t.Exception, "kill executor error"), TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Only a Running job with a registered runner can be paused. Any other call does nothing.
        /// </summary>
        public void Pause(string jobId)
        {
            var job = Get(jobId);
            if (job?.ExecutionState != JobStatus.Running || !_runners.TryGetValue(jobId, out var runner))
            {
                return;
            }
            runner.Pause();
            SetJobStatus(job, JobStatus.Paused, true);
            Notify(p => p.NoticeJobPauseToMonitor(jobId));
            ReportJobPausedToConsole(job);
        }

        /// <summary>
        /// Resume mirrors Pause: it acts only on a Paused job whose runner is still registered.
        /// </summary>
        public void Resume(string jobId)
        {
            var job = Get(jobId);
            if (job?.ExecutionState != JobStatus.Paused || !_runners.TryGetValue(jobId, out var runner))
            {
                return;
            }
            runner.Resume();
            SetJobStatus(job, JobStatus.Running, true);
            Notify(p => p.NoticeJobResumeToMonitor(jobId));
            ReportJobResumedToConsole(job);
        }

        /// <summary>
        /// Runs only for console packages when a console service exists. The report is started and
        /// not awaited.
        /// </summary>
        public void ReportJobPausedToConsole(BaseInternalJob job)
        {
            if (job.IsConsolePackage)
            {
                ServiceCenter.ConsoleCommunicationService?.ReportJobPausedAsync(new JobPausedRequest { JobId = job.JobId, SourceJobId = job.SourceJobId, Source = job.Source });
            }
        }

        public void ReportJobResumedToConsole(BaseInternalJob job)
        {
            if (job.IsConsolePackage)
            {
                ServiceCenter.ConsoleCommunicationService?.ReportJobResumedAsync(new JobResumedRequest { JobId = job.JobId, SourceJobId = job.SourceJobId, Source = job.Source });
            }
        }
        #endregion

        #region Queries
        /// <summary>
        /// A job no longer held is read from its record when getPersisted is set.
        /// </summary>
        public BaseInternalJob? Get(string jobId, bool getPersisted = false)
        {
            // The lock covers only the in-memory search. The record lookup runs outside it.
            lock (_jobs)
            {
                var job = _jobs.FirstOrDefault(p => p.JobId == jobId);
                if (job != null)
                {
                    return job;
                }
            }
            return getPersisted ? ServiceCenter.JobRecordService?.Get(jobId)?.ToJob() : null;
        }

        /// <summary>
        /// Returns the first held job that is not waiting, whether it is preparing, running, paused
        /// or aborting.
        /// </summary>
        public BaseInternalJob? GetCurrentJob() => GetRunningList().FirstOrDefault(p => p.ExecutionState != JobStatus.InWaitingQueue);

        /// <summary>
        /// The copy is made under the lock, so callers can iterate it while the queue changes.
        /// Despite the name, it includes waiting jobs.
        /// </summary>
        public ReadOnlyCollection<BaseInternalJob> GetRunningList()
        {
            lock (_jobs)
            {
                return _jobs.ToList().AsReadOnly();
            }
        }

        /// <summary>
        /// With no predicate, this reports whether any job is held at all.
        /// </summary>
        public bool Any(Func<BaseInternalJob, bool>? predicate = null) => GetRunningList().Any(predicate ?? (_ => true));

        public bool AnyJobToPickup() => Any(p => p.ExecutionState == JobStatus.InWaitingQueue);

        /// <summary>
        /// Counts every held job that is not waiting, including those that are preparing, paused or
        /// aborting.
        /// </summary>
        public bool AnyRunningJob() => Any(p => p.ExecutionState != JobStatus.InWaitingQueue);
        #endregion

        #region Logs and reports
        /// <summary>
        /// The system log holds every line of the job, the business log the lines its workflow
        /// logged.
        /// </summary>
        public List<string> GetJobLogs(string jobId, int? maxLineCount = null, int? skipCount = null, LogType? type = null)
        {
            // Finished jobs are read through their records, so their logs stay readable after they
            // leave the queue.
            var job = Get(jobId, true);
            // LogActivity selects the business log. Any other type, or none, selects the system
            // log.
            var file = type == LogType.LogActivity ? job?.BusinessLogFileFullName : job?.LogFileFullName;
            if (file == null || !File.Exists(file))
            {
                return new List<string>();
            }
            // The file is shared for ReadWrite and Delete, so it can be read while the job is
            // still appending to it.
            using var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete));
            var lines = new List<string>();
            for (var line = reader.ReadLine(); line != null; line = reader.ReadLine())
            {
                lines.Add(line);
            }
            return lines.Skip(skipCount ?? 0).Take(maxLineCount ?? int.MaxValue).ToList();
        }

        public void WriteJobLog(BaseInternalJob job, LogLevel level, string logContent) => WriteJobLog(job, new JobLog { Level = level, Content = logContent });

        public void WriteJobLog(string jobId, LogLevel level, string logContent) => WriteJobLog(Get(jobId), level, logContent);

        public void WriteJobLog(BaseInternalJob job, JobLog log)
        {
            // A null job, such as an unknown id from the string overload, writes nothing and
            // notifies no one.
            if (job == null)
            {
                return;
            }
            // The log is stamped with the job's id and source before it is written and forwarded.
            log.JobId = job.JobId;
            log.Source = job.Source;
            if (job.LogFileFullName != null)
            {
                // Each line is a millisecond timestamp, the level in brackets, then the content.
                var line = $"{log.Timestamp:yyyy-MM-dd HH:mm:ss.fff} [{log.Level}] {log.Content}{Environment.NewLine}";
                // Locking on the job keeps concurrent writers from interleaving lines, and keeps
                // each line's pair of writes to the system and business logs together.
                lock (job)
                {
                    File.AppendAllText(job.LogFileFullName, line);
                    if (log.Type == LogType.LogActivity)
                    {
                        File.AppendAllText(job.BusinessLogFileFullName, line);
                    }
                }
            }
            // Monitors get every log entry, even when the job has no log file.
            Notify(p => p.SendJobLogToMonitor(log));
            if (job.IsNeedLogBack)
            {
                ServiceCenter.ConsoleCommunicationService?.ReportJobLog(job, log);
            }
        }

        /// <summary>
        /// Executor status reports become Info lines in the form "Type: Content".
        /// </summary>
        public void ReportExecutingStatus(ReportModel reportModel) => WriteJobLog(reportModel.JobId, LogLevel.Info, $"{reportModel.Type}: {reportModel.Content}");

        public void ReportJobStepResult(string jobId, JobStepResultDto result)
        {
            // Step results are forwarded only for console jobs that are still held.
            if (Get(jobId)?.IsConsolePackage == true)
            {
                ServiceCenter.ConsoleCommunicationService?.ReportJobStepResult(result);
            }
        }
        #endregion
    }
}
