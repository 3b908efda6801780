/*
 * Task schedule query holding a MinTime and a Limit, both at their type's zero value until set.
 */
using System;

namespace Velrirex.Robot.Service.Abstractions.Worker.Console.Dto
{
    /// <summary>
    /// 获取Console任务计划
    /// </summary>
    public class QueryConsoleTaskSchedulerRequest
    {
        public DateTime MinTime { get; set; }

        public int Limit { get; set; }
    }
}
