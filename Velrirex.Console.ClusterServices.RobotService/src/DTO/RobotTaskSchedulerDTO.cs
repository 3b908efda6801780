/*
 * One scheduled task for a robot, with its source, workflow and package, next run time and a URL.
 */
using Velrirex.Console.ClusterServices.RobotService.Enums;
using System;

namespace Velrirex.Console.ClusterServices.RobotService.DTO
{
    public class RobotTaskSchedulerDTO
    {
        public string Id { get; set; }

        public RobotTaskSchedulerSource Source { get; set; }

        public string Name { get; set; }

        public string WorkflowId { get; set; }

        public string WorkflowName { get; set; }

        public string PackageName { get; set; }

        /// <summary>
        /// Not nullable, so an unset value reads as DateTimeOffset.MinValue.
        /// </summary>
        public DateTimeOffset NextRunTime { get; set; }

        public string Url { get; set; }
    }
}
