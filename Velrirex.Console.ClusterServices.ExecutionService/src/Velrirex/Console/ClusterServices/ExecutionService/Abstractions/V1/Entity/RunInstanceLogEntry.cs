/*
 * V1 log line tied to a run instance and robot; LogLevel and LogType are free strings here, not
 * the enums of the same names.
 */
using System;
using Velrirex.Console.DataAbstractions;
using Velrirex.Console.ClusterServices.ExecutionService;

namespace Velrirex.Console.ClusterServices.ExecutionService.Abstractions.V1.Entity
{
    public class RunInstanceLogEntry : CoreEntity<Guid>
    {
        public Guid RunInstanceId { get; set; }
        public string Message { get; set; }
        public Guid RobotId { get; set; }
        public string FileName { get; set; }

        public string LogLevel{ get; set; }
        public string LogType{ get; set; }

    }
}
