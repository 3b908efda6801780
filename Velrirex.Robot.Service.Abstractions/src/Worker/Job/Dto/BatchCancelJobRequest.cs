/*
 * Asks to cancel a user's jobs in bulk, carrying a list of job statuses that stays null until
 * assigned.
 */
using Velrirex.Robot.Service.Abstractions.Model;
using Velrirex.Robot.Service.Abstractions.Service.Dto;
using System.Collections.Generic;

namespace Velrirex.Robot.Service.Abstractions.Worker.Job.Dto
{
    public class BatchCancelJobRequest : UserRequestBase
    {
        public BatchCancelJobRequest(string windowsUserName, string sid) : base(windowsUserName, sid)
        {
        }

        public List<JobStatus> Status { get; set; }
    }
}
