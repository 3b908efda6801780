/*
 * Groups job statuses into three shared lists: final states, states of a job that has started but
 * not finished, and a narrower running set that is a subset of the second list.
 */
using System.Collections.Generic;

namespace Velrirex.Robot.Service.Abstractions.Model
{
    public class JobConsts
    {
        public static readonly List<JobStatus> FinalStatuses = new List<JobStatus>
        {
            JobStatus.Aborted,
            JobStatus.Cancelled,
            JobStatus.Completed,
            JobStatus.Failed
        };

        public static readonly List<JobStatus> StartedButNotFinishedStatuses = new List<JobStatus>
        {
            JobStatus.Aborting,
            JobStatus.Running,
            JobStatus.Preparing,
            JobStatus.PreparingRequired
        };

        public static readonly List<JobStatus> RunningStatuses = new List<JobStatus>
        {
            JobStatus.Running,
            JobStatus.PreparingRequired
        };
    }
}
