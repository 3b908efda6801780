/*
 * Wraps a JobResult for reporting to the console on behalf of a Windows user. The base sid is
 * always null.
 */
using Velrirex.Robot.Service.Abstractions.Model;

namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class ReportJobResultToConsoleRequest : UserRequestBase
    {
        public JobResult Result { get; }

        public ReportJobResultToConsoleRequest(string windowsUserName, JobResult result) : base(windowsUserName, null)
        {
            Result = result;
        }
    }
}
