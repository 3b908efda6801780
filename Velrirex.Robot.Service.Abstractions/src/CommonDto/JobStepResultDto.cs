/*
 * Carries one job step's outcome for ConsoleBase.ReportJobStepResult: job id, action, state,
 * operation, screenshot path and string maps of variables and in and out arguments.
 */
using System;
using System.Collections.Generic;

namespace Velrirex.Robot.Service.Abstractions.CommonDto
{
    public class JobStepResultDto
    {
        public Dictionary<string, string> Variables { get; set; }
        public Dictionary<string, string> InArguments { get; set; }
        public Dictionary<string, string> OutArguments { get; set; }
        public string JobId { get; set; }
        public string ScreenshotPath { get; set; }
        public string Action { get; set; }
        public string State { get; set; }
        public string Operation { get; set; }
    }
}
