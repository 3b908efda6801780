/*
 * Carries one step result of a job on behalf of a Windows user. The base sid is always null.
 */
using Velrirex.Robot.Service.Abstractions.CommonDto;

namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class ReportJobStepResultRequest : UserRequestBase
    {
        public string JobId { get; set; }

        public JobStepResultDto StepResult { get; set; }

        public ReportJobStepResultRequest(string windowsUserName) : base(windowsUserName, null)
        {
        }
    }
}
