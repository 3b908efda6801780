/*
 * Audited outcome of one run instance: status, exit code, error text, the arguments used and the
 * recorded video file with its start time. Each instance gets a fresh Guid at construction;
 * RobotFinishedAt is NotMapped, so it is held in memory only and not stored.
 */
using Velrirex.Console.ClusterServices.PackageService;
using Velrirex.Console.Framework.Entities;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.Generic;


namespace Velrirex.Console.ClusterServices.ExecutionService
{
    public class RunInstanceResult : AuditingEntity<Guid>
    {
        public RunInstanceResult() => Id = Guid.NewGuid();
        public Guid JobId { get; set; }
        public Guid RunInstanceId { get; set; }
        public Guid RobotId { get; set; }
        public RunInstanceResultStatus Status { get; set; }
        public int ExitCode { get; set; }

        public string ErrorMessage { get; set; }
        public IList<PackageVersionArgument> Arguments { get; set; }

        public string VideoFileName { get; set; }

        public DateTimeOffset? VideoStartAt { get; set; }

        [NotMapped]
        public DateTimeOffset? RobotFinishedAt { get; set; }

    }
}
