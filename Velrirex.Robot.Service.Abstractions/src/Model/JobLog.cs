/*
 * Holds one job log entry. Each instance gets a new GUID string as Id and the local creation time
 * as Timestamp unless these are overwritten.
 */
using System;

namespace Velrirex.Robot.Service.Abstractions.Model
{
    public class JobLog
    {
        public string Id { get; set; } = Guid.NewGuid().ToString();
        public string RobotId { get; set; }
        public string JobId { get; set; }
        public LogLevel Level { get; set; }

        public DateTime Timestamp { get; set; } = DateTime.Now;

        public LogType Type { get; set; }

        public string ActivityRefId { get; set; }

        public string FileName { get; set; }

        public string Content { get; set; }
        public string ScreenshotPath { get; set; }
        public string ConsoleFileName { get; set; }
        public JobSource Source { get; set; }
    }
}
