/*
 * A report from an executor: when it was made, with its type and content as plain strings.
 */
using System;

namespace BraleVex.DataContract
{
    /// <summary>
    /// 执行器发送的报告
    /// </summary>
    public class ReportObject
    {
        public DateTime TimeStamp { get; set; }

        public string Type { get; set; }

        public string Content { get; set; }
    }
}
