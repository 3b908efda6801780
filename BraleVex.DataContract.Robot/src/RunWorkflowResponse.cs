/*
 * Result of starting a workflow: the process id and a task that signals when that process exits.
 */
using System.Threading.Tasks;

namespace BraleVex.DataContract.Robot
{
    public class RunWorkflowResponse
    {
        /// <summary>
        /// 执行工作流的进程ID
        /// </summary>
        public int ProcessId { get; set; }

        /// <summary>
        /// 执行工作流的进程退出通知Task
        /// </summary>
        public Task<int> ProcessWaitTask { get; set; }
    }
}
