/*
 * Reports one log entry for a job; it passes no sid to the base, and JobId and Log start unset.
 */
using Velrirex.Robot.Service.Abstractions.Model;

namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class ReportJobLogRequest: UserRequestBase
    {
        public string JobId { get; set; }
        public JobLog Log { get; set; }

        public ReportJobLogRequest(string windowsUserName): base(windowsUserName,null)
        {
        }
    }
}
