/*
 * Flat snapshot of a job's identity, package, status, source, log locations, start time and
 * executor exit code, with plain settable properties and no logic.
 */
using System;

namespace Velrirex.Robot.Service.Abstractions.Model
{
    public class JobModel
    {
        public string Id { get; set; }
        public string Name { get; set; }

        public string RunWinUserName { get; set; }

        public string PackageVersionId { get; set; }

        public string PackageVersion { get; set; }
        public string PackageId { get; set; }
        public JobStatus Status { get; set; }

        public string WorkflowPath { get; set; }

        public JobSource Source { get; set; }

        public string LogPath { get; set; }
        public string LogFileFullName { get; set; }
        public DateTime StartTime { get; set; }
        public string SourceJobId { get; set; }
        public int? ExecutorExitCode { get; set; }
    }
}
