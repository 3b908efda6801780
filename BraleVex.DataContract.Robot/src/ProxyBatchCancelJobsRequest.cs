/*
 * Bulk-cancel request listing the job statuses to target, and a result collecting the ids of jobs
 * that failed.
 */
using BraleVex.DataContract.Robot.Enums;
using System.Collections.Generic;

namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// 批量取消作业请求
    /// </summary>
    public class ProxyBatchCancelJobsRequest
    {
        /// <summary>
        /// 要取消的作业状态
        /// </summary>
        public List<JobStatus> Status { get; set; }
    }

    /// <summary>
    /// 批量取消作业结果
    /// </summary>
    public class ProxyBatchCancelJobsResult
    {
        /// <summary>
        /// Starts as an empty list, so entries can be added without a null check.
        /// </summary>
        public List<string> FailedJobId { get; set; } = new List<string>();
    }
}
