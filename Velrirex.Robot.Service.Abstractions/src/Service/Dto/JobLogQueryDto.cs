/*
 * Log query for one run instance by Guid, with a count, log type, level list and a string offset.
 */
using System;
using System.Collections.Generic;

namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class JobLogQueryDto
    {
        public long Count { get; set; }
        public Guid RunInstanceId { get; set; }
        public string LogType { get; set; }
        public List<string> LogLevels { get; set; }
        public string Offset { get; set; }
    }
}
