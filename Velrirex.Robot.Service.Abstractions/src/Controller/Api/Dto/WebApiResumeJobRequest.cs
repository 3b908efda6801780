/*
 * Web API body for resuming a job. ToReq builds a ResumeJobRequest for the given Windows user,
 * carrying the job id and with UseRandomActivateWorker set to true.
 */
using Velrirex.Robot.Common;
using Velrirex.Robot.Service.Abstractions.Service.Dto;

namespace Velrirex.Robot.Service.Abstractions.Controller.Api.Dto
{
    public class WebApiResumeJobRequest
    {
        public string JobId { get; set; }
        public ResumeJobRequest ToReq(string windowsUserName)
        {
            return new ResumeJobRequest(windowsUserName)
            {
                JobId = this.JobId,
                UseRandomActivateWorker = true
            };
        }
    }
}
