/*
 * One job log entry from an executor: its level, time, System or LogActivity source, the related
 * activity and file, its text and a screenshot path.
 */
using System;
using BraleVex.DataContract.Robot;

namespace BraleVex.DataContract
{
    /// <summary>
    /// 执行器发送的一条作业日志
    /// </summary>
    public class LogObject
    {
        public LogLevel Level { get; set; }

        public DateTime Timestamp { get; set; }

        public LogType Type { get; set; }

        public string ActivityRefId { get; set; }

        public string FileName { get; set; }

        public string Content { get; set; }

        public string ScreenshotPath { get; set; }
    }
}
