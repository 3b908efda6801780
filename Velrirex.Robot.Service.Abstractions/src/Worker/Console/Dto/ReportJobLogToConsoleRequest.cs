/*
 * Carries one job log entry to the console. CustomProperties starts as an empty dictionary, so
 * entries can be added without a null check.
 */
using Velrirex.Robot.Service.Abstractions.Model;
using System.Collections.Generic;

namespace Velrirex.Robot.Service.Abstractions.Worker.Console.Dto
{
    /// <summary>
    /// 上报任务执行日志（上报给Console）
    /// </summary>
    public class ReportJobLogToConsoleRequest
    {
        /// <summary>
        /// 任务日志
        /// </summary>
        public JobLog JobLog { get; set; }

        public Dictionary<string, string> CustomProperties { get; set; } = new Dictionary<string, string>();
    }
}
