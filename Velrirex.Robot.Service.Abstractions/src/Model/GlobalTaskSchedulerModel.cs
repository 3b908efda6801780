/*
 * Describes one scheduled task: its id, source and name, the workflow and package it refers to,
 * its next run time and a URL.
 */
using System;

namespace Velrirex.Robot.Service.Abstractions.Model
{
    public class GlobalTaskSchedulerModel
    {
        public string Id { get; set; }

        public TaskSchedulerSource Source { get; set; }

        public string Name { get; set; }

        public string WorkflowName { get; set; }

        public string PackageName { get; set; }

        public DateTime NextRunTime { get; set; }

        public string Url { get; set; }
    }
}
