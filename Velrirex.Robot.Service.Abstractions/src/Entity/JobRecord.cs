/*
 * Saves a job as a flat record and restores a read-only job from it. The constructor copies fields
 * from a BaseInternalJob, folds the run settings into RunJobOptions and stores a JSON snapshot of
 * the whole job. ToJob rebuilds a RecordedJob from a subset of those fields. The RecordedJob's log
 * file getters use the stored LogPath and StartTime, while its log folder and logger members
 * throw.
 */
using Velrirex.Robot.Service.Abstractions.Model;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace Velrirex.Robot.Service.Abstractions.Entity
{
    public class JobRecord
    {
        public long Id { get; set; }
        public string JobId { get; set; }
        public string Name { get; set; }
        public string RunWinUserName { get; set; }
        public string TriggerWinUserName { get; set; }
        public string PackageVersionId { get; set; }
        public string PackageVersion { get; set; }
        public JobStatus Status { get; set; }
        public string WorkflowPath { get; set; }
        public JobSource Source { get; set; }

        public string LogPath { get; set; }
        public DateTime StartTime { get; set; }
        public string SourceJobId { get; set; }
        public string PackageId { get; set; }
        public int? ExecutorExitCode { get; set; }
        public string AbortedBy { get; set; }
        public RunJobOptions RunOptions { get; set; }
        public JobOutputResult OutputResult { get; set; }
        public DateTime? CreatedAt { get; set; }
        public string JobSnapshot { get; set; }

        public long? TaskSchedulerId { get; set; }
        public string TaskSchedulerName { get; set; }


        public JobRecord()
        {
        }
        /// <summary>
        /// A null ExecutorExitCode is stored as -1 and a null JobStartTime as DateTime.MinValue. Id
        /// is not set here and stays 0.
        /// </summary>
        public JobRecord(BaseInternalJob job)
        {
            this.AbortedBy = job.AbortedBy;
            this.ExecutorExitCode = job.ExecutorExitCode ?? -1;
            this.JobId = job.JobId;
            this.Name = job.Name;
            this.PackageId = job.PackageId;
            this.PackageVersion = job.PackageVersion;
            this.PackageVersionId = job.PackageVersionId;
            this.RunWinUserName = job.ExecuteWindowsUserName;
            this.Source = job.Source;
            this.SourceJobId = job.SourceJobId;
            this.StartTime = job.JobStartTime ?? DateTime.MinValue;
            this.TriggerWinUserName = job.TriggeredWindowsUserName;
            this.Status = job.ExecutionState;
            // Arguments are copied into a new list, and null stays null. The separate recording
            // flag and recording type are combined into one VideoRecord.
            this.RunOptions = new RunJobOptions { Arguments = job.Arguments?.ToList(), VideoRecordOption = new Entity.VideoRecord { EnableRecord = job.EnableRecord, RecordType = job.VideoRecordType }, RunAsAdmin = job.RunAsAdmin, IsNeedScreenshot = job.IsNeedScreenshot, Timeout = job.Timeout, RunInLocalRdpSession = job.RunInLocalRdpSession };

            // A job from a DgsFile source records its package file path as the workflow path. Jobs
            // from other sources record WorkflowPath.
            if (job.Source == JobSource.DgsFile)
            {
                this.WorkflowPath = job.PackageFilePath;
            }
            else
            {
                this.WorkflowPath = job.WorkflowPath;
            }
            this.OutputResult = job.OutputResult;

            // LogPath is kept only when AsUserSid is non-blank, and stays null otherwise.
            if (!string.IsNullOrWhiteSpace(job.AsUserSid))
            {
                this.LogPath = job.LogPath;
            }
            // The full job goes into JobSnapshot as JSON, alongside the fields copied above.
            this.JobSnapshot = Newtonsoft.Json.JsonConvert.SerializeObject(job);
            this.CreatedAt = job.CreatedAt;

            this.TaskSchedulerId = job.TaskSchedulerId;
            this.TaskSchedulerName = job.TaskSchedulerName;
        }
        /// <summary>
        /// Restores only state, output, start time, job ids, source, arguments, package version id,
        /// creation time and LogPath, and sets IsResultRecived to true. Name, package id and
        /// version, and the other run options stay at their defaults. A StartTime of
        /// DateTime.MinValue becomes a non-null JobStartTime, so the log file getters then build
        /// names from that date.
        /// </summary>
        public BaseInternalJob ToJob()
        {
            return new RecordedJob
            {
                LogPath = this.LogPath,
                ExecutionState = this.Status,
                OutputResult = this.OutputResult,
                IsResultRecived = true,
                JobStartTime = this.StartTime,
                SourceJobId = this.SourceJobId,
                JobId = this.JobId,
                Source = this.Source,
                Arguments = this.RunOptions?.Arguments,
                PackageVersionId = this.PackageVersionId,
                CreatedAt = this.CreatedAt,
            };
        }
    }
    /// <summary>
    /// Job rebuilt from a JobRecord. PackageLogFolder, DbLogPath and ReleaseLogger throw
    /// NotSupportedException, and ClearSensitiveData returns its argument unchanged.
    /// </summary>
    public class RecordedJob : BaseInternalJob
    {
        public override string PackageLogFolder { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override string DbLogPath { get => throw new NotSupportedException(); }
        public override Argument ClearSensitiveData(Argument argument)
        {
            return argument;
        }
        public override void ReleaseLogger()
        {
            throw new NotSupportedException();
        }
        public override string LogFileFullName
        {
            get
            {
                // No start time means no log file name. LogPath, which may be null, is passed on
                // as it is.
                if (JobStartTime == null)
                    return null;
                return GetSystemLogFileName(LogPath, JobStartTime.Value);
            }
        }
        public override string BusinessLogFileFullName
        {
            get
            {
                if (JobStartTime == null)
                    return null;
                return GetBusinessLogFileName(LogPath, JobStartTime.Value);
            }
        }
    }
}
