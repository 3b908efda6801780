/*
 * V1 outcome record for one run instance: job, robot, result status, exit code, error text and
 * video file name. Status defaults to Success (0) if never set.
 */
using System;
using Velrirex.Console.DataAbstractions;
using Velrirex.Console.ClusterServices.ExecutionService;
using Velrirex.Console.ClusterServices.PackageService;

namespace Velrirex.Console.ClusterServices.ExecutionService.Abstractions.V1.Entity
{
    public class RunInstanceResult : CoreEntity<Guid>
    {
        public Guid JobId { get; set; }
        public Guid RunInstanceId { get; set; }
        public Guid RobotId { get; set; }
        public RunInstanceResultStatus Status { get; set; }
        public int ExitCode { get; set; }

        public string ErrorMessage { get; set; }

        public string VideoFileName { get; set; }
    }
}
