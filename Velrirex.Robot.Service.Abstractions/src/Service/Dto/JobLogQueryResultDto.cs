/*
 * Job log query result: the entries found and a NextOffset string.
 */
using Velrirex.Robot.Service.Abstractions.Model;
using System.Collections.Generic;

namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class JobLogQueryResultDto
    {
        public IList<JobLog> Entities { get; set; }
        public string NextOffset { get; set; }
    }
}
