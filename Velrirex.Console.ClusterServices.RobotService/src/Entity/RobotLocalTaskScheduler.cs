/*
 * Records a task scheduled locally on a robot, by RobotId, with the scheduler's own string id, its
 * name, the package it runs and NextFileTime.
 */
using System;

namespace Velrirex.Console.ClusterServices.RobotService.Entity
{
    public class RobotLocalTaskScheduler
    {
        public Guid Id { get; set; }
        public Guid RobotId { get; set; }
        public string RobotTaskSchedulerId { get; set; }
        public string Name { get; set; }
        public string PackageName { get; set; }
        public DateTimeOffset NextFileTime { get; set; }
    }
}
