/*
 * One timestamped report entry for a job, with a free-text type and content.
 */
using System;

namespace Velrirex.Robot.Service.Abstractions.Model
{
    public class ReportModel
    {
        public string JobId { get; set; }
        public DateTime TimeStamp { get; set; }
        public string Type { get; set; }
        public string Content { get; set; }
    }
}
