using System.Threading.Tasks;

namespace Velrirex.Robot.Service.Abstractions.Controller.Client.Dto
{
    /// <summary>
    /// 执行器进程信息
    /// </summary>
    public class ExecutorProcessInfo
    {
        /// <summary>
        /// 进程ID
        /// </summary>
        public int ProcessId { get; set; }

        /// <summary>
        /// 异步等待进程终止
        /// </summary>
        public Task<int> ProcessWaitTask { get; set; }
    }
}
