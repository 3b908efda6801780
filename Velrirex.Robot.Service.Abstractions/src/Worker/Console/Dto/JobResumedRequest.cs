/*
 * Notice that a job resumed, naming the job, its source job id and its source.
 */
using Velrirex.Robot.Service.Abstractions.Model;

namespace Velrirex.Robot.Service.Abstractions.Worker.Console.Dto
{
    public class JobResumedRequest
    {
        public string JobId { get; set; }

        public string SourceJobId { get; set; }

        public JobSource Source { get; set; }
    }
}
