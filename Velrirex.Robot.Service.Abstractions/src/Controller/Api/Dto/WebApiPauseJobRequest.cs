/*
 * Web API body for pausing a job. ToReq builds a PauseJobRequest for the given Windows user,
 * carrying the job id and with UseRandomActivateWorker set to true.
 */
using Velrirex.Robot.Common;
using Velrirex.Robot.Service.Abstractions.Service.Dto;

namespace Velrirex.Robot.Service.Abstractions.Controller.Api.Dto
{
    public class WebApiPauseJobRequest
    {
        public string JobId { get; set; }
        public PauseJobRequest ToReq(string windowsUserName)
        {
            return new PauseJobRequest(windowsUserName)
            {
                JobId = this.JobId,
                UseRandomActivateWorker = true
            };
        }
    }
}
