/*
 * Reports a job's output result. The constructor takes the caller's name and sid plus the job id
 * and result and sets both properties, which stay settable afterwards.
 */
using Velrirex.Robot.Service.Abstractions.Model;

namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    /// <summary>
    /// 上报任务输出结果
    /// </summary>
    public class ReportJobExecuteResultRequest: UserRequestBase
    {
        public string JobId { get; set; }
        public JobExecuteResult OutputResult { get; set; }
        public ReportJobExecuteResultRequest(string windowsUserName,string sid, string jobId,JobExecuteResult result): base(windowsUserName,sid)
        {
            this.OutputResult = result;
            this.JobId = jobId;
        }
    }
}
