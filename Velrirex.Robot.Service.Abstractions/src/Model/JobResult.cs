/*
 * Carries job outcomes. JobExecuteResult holds an exit code with named outputs, JobOutputResult
 * keeps just the outputs, and JobResult condenses a BaseInternalJob into status flags, exit code,
 * video details and outputs for reporting.
 */
using System;
using System.Collections.Generic;

namespace Velrirex.Robot.Service.Abstractions.Model
{
    public class JobExecuteResult
    {
        public JobExecuteResult()
        {
        }

        public JobExecuteResult(int exitCode, List<OutputModel> outputs)
        {
            ExitCode = exitCode;
            Outputs = outputs;
        }

        public int ExitCode { get; set; }

        public List<OutputModel> Outputs { get; set; }
    }

    public class JobOutputResult
    {
        public JobOutputResult()
        {
        }

        /// <summary>
        /// A null result gives null Outputs. Otherwise the same list instance is shared rather than
        /// copied.
        /// </summary>
        public JobOutputResult(JobExecuteResult result)
        {
            Outputs = result?.Outputs;
        }

        public List<OutputModel> Outputs { get; set; }
    }

    public class OutputModel
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Type { get; set; }
    }


    public class JobResult
    {
        public JobResult()
        {
        }

        public JobResult(BaseInternalJob job)
        {
            if (job == null)
            {
                // A null job leaves every property at its default.
                return;
            }

            JobId = job.JobId;
            // The three flags are exclusive, and a Failed or unfinished job sets none of them.
            IsSuccess = job.ExecutionState == JobStatus.Completed;
            IsAborted = job.ExecutionState == JobStatus.Aborted;
            IsCancelled = job.ExecutionState == JobStatus.Cancelled;
            // A missing executor exit code is reported as 0.
            ExitCode = job.ExecutorExitCode ?? 0;
            VideoFileId = job.VideoFileId;
            // The recorded video start time wins. Without it, the executor start time is used only
            // when a video file id exists: no VideoStartTime with VideoFileId "v1" gives
            // ExecutorStartTime, while a blank id gives null.
            VideoStartAt = job.VideoStartTime ?? (string.IsNullOrWhiteSpace(job.VideoFileId) ? null : job.ExecutorStartTime);
            SourceJobId = job.SourceJobId;
            OutputResult = job.OutputResult;
            Source = job.Source;
        }

        public string JobId { get; set; }

        public bool IsSuccess { get; set; }

        /// <summary>
        /// 错误消息
        /// </summary>
        public string Message { get; set; }

        public bool IsAborted { get; set; }

        public bool IsCancelled { get; set; }

        public int ExitCode { get; set; }

        public string VideoFileId { get; set; }
        
        public DateTime? VideoStartAt { get; set; }
        
        public string SourceJobId { get; set; }
        
        public JobOutputResult OutputResult  { get; set; }
        
        public JobSource Source { get; set; }
    }
}
