/*
 * Holds the service-side state of one job: where its package comes from, its arguments, status,
 * retry and timeout settings, log locations and video details. Construction gives each job a fresh
 * lowercase GUID and a creation time. TrySetJobStartTime later fixes the start time once and
 * builds a timestamped log folder under the PackageLogFolder that the subclass supplies. Name and
 * PackageKey are derived from Source, and IsRunning and ShouldRetry decide whether the job is
 * still live or may run again. Subclasses provide the log folder, logger release, database log
 * path and argument scrubbing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Velrirex.Robot.Common.Enums;
using Velrirex.Robot.Common.Models;
using Velrirex.Robot.Service.Abstractions.Entity;
using Velrirex.Robot.Service.Abstractions.Service.Dto;
using Newtonsoft.Json;
using ConsoleVersion = Velrirex.Robot.Common.ConsoleVersion;

namespace Velrirex.Robot.Service.Abstractions.Model
{
    public abstract class BaseInternalJob
    {
        public string PackageFilePath { get; set; } = string.Empty;

        public Action OnReleased;

        /// <summary>
        /// Cache for Name. Once the getter or setter fills it, later changes to Source or to the
        /// paths no longer affect Name.
        /// </summary>
        private string _name;

        public JobStatus ExecutionState { get; set; } = JobStatus.InWaitingQueue;

        /// <summary>
        /// Stays at MaxValue until Stop records the moment an abort was requested.
        /// </summary>
        public DateTime AbortStartTime { get; set; } = DateTime.MaxValue;

        public OnRobotBusyActionEnum OnRobotBusyAction { get; set; } = OnRobotBusyActionEnum.Waiting;

        public bool CheckTimeout = true;

        /// <summary>
        /// The setter can replace this with null, and GetProperty and SetProperty both handle that
        /// case.
        /// </summary>
        public Dictionary<string, string> CustomProperties { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Excluded from JSON. AddWaitingLogTask adds nothing when a subclass has set this to null.
        /// </summary>
        [JsonIgnore]
        public List<Task> RemainLogTasks { get; protected set; } = new List<Task>();

        public BaseInternalJob()
        {
            Initialize();
        }

        /// <summary>
        /// Because this is public, calling it again replaces both JobId and CreatedAt on an
        /// existing job.
        /// </summary>
        public void Initialize()
        {
            CreatedAt = DateTime.Now;
            JobId = Guid.NewGuid().ToString("D").ToLower();
        }

        public JobRecord ToRecord()
        {
            return new JobRecord(this);
        }

        public string JobId { get; set; }

        public abstract Argument ClearSensitiveData(Argument argument);
        public int? ExecutorProcessId { get; set; }
        public int? ExecutorProcessExitCode { get; set; }

        /// <summary>
        /// 作业的标题：
        /// 控制台作业：workflow name
        /// 本地包/在线包/市场包：package name
        /// 工程文件：file name
        /// </summary>
        public string Name
        {
            get
            {
                // Derivation runs only while the cache is null, so a source outside the switch
                // leaves Name null and it is derived again on every read.
                if (_name == null)
                {
                    switch (Source)
                    {
                        case JobSource.Console:
                            _name = WorkflowName;
                            break;
                        case JobSource.LocalDgs:
                        case JobSource.OnlineDgs:
                        case JobSource.Marketplace:
                            _name = PackageName;
                            break;
                        case JobSource.ProjectFolder:
                            _name = Path.GetFileName(WorkflowPath);
                            break;
                        // For PackageFilePath "C:\jobs\.dgs" the name without extension is empty,
                        // so the fallback yields ".dgs". The default empty path gives an empty
                        // name.
                        case JobSource.DgsFile:
                            _name = Path.GetFileNameWithoutExtension(PackageFilePath);
                            if (string.IsNullOrWhiteSpace(_name))
                            {
                                _name = Path.GetFileName(PackageFilePath);
                            }
                            break;
                    }
                }

                return _name;
            }
            set { _name = value; }
        }

        public string PackageId { get; set; }

        public string PackageName { get; set; }

        public string WorkflowName { get; set; }

        public abstract string PackageLogFolder { get; set; }

        public PackageType? PackageType { get; set; }

        public JobSource Source { get; set; }

        public IEnumerable<Argument> Arguments { get; set; }

        public string LargeArgumentsFilePath { get; set; }

        public string PackageVersionId { get; set; }

        public bool EnableRecord { get; set; }

        public bool? RunAsAdmin { get; set; }

        public string RecordVideoPath { get; set; }

        /// <summary>
        /// 字幕传递
        /// </summary>
        public string SubtitleFilePath { get; set; }

        public string PackageVersion { get; set; }

        /// <summary>
        /// True for OnlineDgs and Console sources. IsConsolePackage below uses the same test.
        /// </summary>
        public bool IsNeedDownloadDgs => Source == JobSource.OnlineDgs || Source == JobSource.Console;

        /// <summary>
        /// A null PackageType compares unequal, so such a job needs no executor.
        /// </summary>
        public bool IsNeedExecutor => PackageType == Common.Enums.PackageType.VelrirexDgs;

        public bool IsConsolePackage => Source == JobSource.OnlineDgs || Source == JobSource.Console;

        public bool IsNeedLogBack { get; set; }

        public int? ExecutorExitCode { get; set; }

        public DateTime AddedTime { get; set; }

        public DateTime? JobStartTime { get; set; }

        /// <summary>
        /// Returns true only on the call that fixes the start time. Later calls leave JobStartTime
        /// alone and return false, but they rebuild the log paths from the stored start time when
        /// any path is missing, for example on an instance whose start time was set directly
        /// through the property.
        /// </summary>
        public bool TrySetJobStartTime(DateTime dateTime)
        {
            if (JobStartTime != null)
            {
                if (LogPath == null || LogFileFullName == null || BusinessLogFileFullName == null)
                {
                    InitRelatedPaths(JobStartTime.Value);
                }

                return false;
            }
            else
            {
                // Paths are built before JobStartTime is stored, so if folder creation throws, the
                // start time stays unset and a later call tries again.
                InitRelatedPaths(dateTime);
                JobStartTime = dateTime;
                return true;
            }
        }

        public DateTime? ExecutorStartTime { get; set; }

        public bool Abort { get; set; }

        public bool Priority { get; set; }

        public int? RetryOnFailedCount { get; set; }

        public int CurrentRetryCount { get; set; }

        /// <summary>
        /// With RetryOnFailedCount 2, a failed job may retry while CurrentRetryCount is 0 or 1. At
        /// 2, or with a null or zero limit, it is not retried.
        /// </summary>
        public bool ShouldRetry => ExecutionState == JobStatus.Failed && CanRetry;
        public bool CanRetry => RetryOnFailedCount != null && RetryOnFailedCount > 0 && CurrentRetryCount < RetryOnFailedCount;
        public string AsUserSid { get; set; }

        public string TriggeredWindowsUserName { get; set; }

        public string ExecuteWindowsUserName { get; set; }

        public string AbortedBy { get; set; }

        public string SourceJobId { get; set; }

        public string WorkflowPath { get; set; }

        public string LogPath { get; set; }
        /// <summary>
        /// Both have private setters, so within this class only InitRelatedPaths assigns them.
        /// </summary>
        public virtual string LogFileFullName { get; private set; }
        public virtual string BusinessLogFileFullName { get; private set; }

        /// <summary>
        /// The folder is PackageLogFolder joined with the start time as a 14-digit yyyyMMddHHmmss
        /// stamp, and both log file names repeat that stamp. Two jobs started in the same second
        /// under one package folder therefore share a folder.
        /// </summary>
        private void InitRelatedPaths(DateTime dateTime)
        {
            LogPath = Path.Combine(PackageLogFolder, $"{dateTime:yyyyMMddHHmmss}");
            if (Directory.Exists(LogPath) == false)
            {
                Directory.CreateDirectory(LogPath);
            }

            LogFileFullName = GetSystemLogFileName(LogPath, dateTime);
            BusinessLogFileFullName = GetBusinessLogFileName(LogPath, dateTime);
            DefaultJobResultFilePath = Path.Combine(LogPath, Common.Consts.Job.OutputResultFileName);
        }

        /// <summary>
        /// Static so callers can compute the system and business log names for any folder and start
        /// time without a job instance.
        /// </summary>
        public static string GetSystemLogFileName(string logPath, DateTime startTime)
        {
            return Path.Combine(logPath, $"job-{startTime:yyyyMMddHHmmss}.log");
        }

        public static string GetBusinessLogFileName(string logPath, DateTime startTime)
        {
            return Path.Combine(logPath, $"job-{startTime:yyyyMMddHHmmss}-businesslog.log");
        }

        public string ExecutorConnectionString { get; set; }

        /// <summary>
        /// Only raises the Abort flag and records the time; ExecutionState is left unchanged.
        /// </summary>
        public void Stop()
        {
            Abort = true;
            AbortStartTime = DateTime.Now;
        }

        public Common.Enums.JobVideoRecordType VideoRecordType { get; set; }
        public string VideoFileId { get; set; }
        public VideoReportMode VideoReportMode { get; set; }
        public DateTime? VideoStartTime { get; set; }

        /// <summary>
        /// Any state outside FinishedStates counts as running, so a job still in the waiting queue
        /// reports as running.
        /// </summary>
        public bool IsRunning => !FinishedStates.Contains(ExecutionState);

        public TimeoutSetting Timeout { get; set; }

        /// <summary>
        /// Null when no Timeout is set.
        /// </summary>
        public TimeSpan? TimeoutTimeSpan => Timeout?.ToTimeSpan();

        [Obsolete]
        public bool IsTimeout { get; set; }

        public string ResultMessage { get; set; }

        public bool IsNeedScreenshot { get; set; }
        /// <summary>
        /// A file job is keyed by its package file path and a project job by its workflow path.
        /// Every other source uses PackageVersionId.
        /// </summary>
        public string PackageKey
        {
            get
            {
                if (Source == JobSource.DgsFile)
                {
                    return PackageFilePath;
                }

                if (Source == JobSource.ProjectFolder)
                {
                    return WorkflowPath;
                }

                return PackageVersionId;
            }
        }

        public bool IsResultRecived { get; set; }

        public JobOutputResult OutputResult { get; set; }

        public string DefaultJobResultFilePath { get; set; }

        /// <summary>
        /// A null option changes nothing. Otherwise Arguments, RunAsAdmin and Timeout are
        /// overwritten even with null values, and EnableRecord stays false unless a video option
        /// explicitly enables it.
        /// </summary>
        public void SetRunOption(RunJobOptions option)
        {
            if (option == null)
            {
                return;
            }

            Arguments = option.Arguments;
            EnableRecord = option.VideoRecordOption?.EnableRecord == true;
            // All is used when no record type is given.
            VideoRecordType = option.VideoRecordOption?.RecordType ?? Common.Enums.JobVideoRecordType.All;
            RunAsAdmin = option.RunAsAdmin;
            IsNeedScreenshot = option.IsNeedScreenshot;

            Timeout = option.Timeout;
        }

        public Common.Enums.JobTriggeredType TriggeredType { get; set; }
        public bool RunInLocalRdpSession { get; set; }
        public uint LocalRdpSessionId { get; set; }
        public int? RecorderAgentProcessId { get; set; }
        public int? RecorderAgentExitCode { get; set; }

        /// <summary>
        /// Returns null when the map is null or lacks the key. A null key makes ContainsKey throw
        /// ArgumentNullException.
        /// </summary>
        public string GetProperty(string key)
        {
            if (CustomProperties == null || !CustomProperties.ContainsKey(key))
            {
                return null;
            }

            return CustomProperties[key];
        }

        /// <summary>
        /// Creates the map if needed and replaces any existing value, so setting the same key twice
        /// keeps only the last value.
        /// </summary>
        public void SetProperty(string key, string value)
        {
            if (CustomProperties == null)
            {
                CustomProperties = new Dictionary<string, string>();
            }

            if (CustomProperties.ContainsKey(key))
            {
                CustomProperties.Remove(key);
            }

            CustomProperties.Add(key, value);
        }

        public abstract void ReleaseLogger();
        public abstract string DbLogPath { get; }

        public void AddWaitingLogTask(Task task)
        {
            RemainLogTasks?.Add(task);
        }

        public uint? TargetSessionId { get; set; }
        
        public DateTime? CreatedAt { get; set; }

        /// <summary>
        /// 定时触发才会有该属性
        /// </summary>
        public long TaskSchedulerId { get; set; }

        /// <summary>
        /// 定时触发才会有该属性
        /// </summary>
        public string TaskSchedulerName { get; set; }

        /// <summary>
        /// Cancelled, Completed, Failed and Aborted end a job. The set matches
        /// JobConsts.FinalStatuses.
        /// </summary>
        private static readonly List<JobStatus> FinishedStates = new List<JobStatus>
        {
            JobStatus.Cancelled,
            JobStatus.Completed,
            JobStatus.Failed,
            JobStatus.Aborted
        };
    }
}
