/*
 * One step result from an executor: the step's variables and its in and out arguments as
 * string-to-string maps, the job it belongs to, a screenshot path, and action, state and operation
 * strings.
 */
using System.Collections.Generic;

namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// 执行器上报的一个步骤的结果
    /// </summary>
    public class StepResultDto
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
