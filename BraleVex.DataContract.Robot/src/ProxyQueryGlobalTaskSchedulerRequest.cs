/*
 * Query request whose only filter is a nullable minimum scheduler time.
 */
using System;

namespace BraleVex.DataContract.Robot
{

    public class ProxyQueryGlobalTaskSchedulerRequest
    {
        /// <summary>
        /// 任务计划最小执行时间
        /// </summary>
        public DateTime? MinTime { get; set; }
    }
}
