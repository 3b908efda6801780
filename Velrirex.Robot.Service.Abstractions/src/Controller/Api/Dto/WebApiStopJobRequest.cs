/*
 * Web API body for stopping a job. ToReq builds a StopJobRequest for the Windows user with the job
 * id, StopBy as UserName and UseRandomActivateWorker set to true.
 */
using Velrirex.Robot.Common;
using Velrirex.Robot.Service.Abstractions.Service.Dto;

namespace Velrirex.Robot.Service.Abstractions.Controller.Api.Dto
{
    public class WebApiStopJobRequest
    {
        public string JobId { get; set; }
        public string StopBy { get; set; }
        public StopJobRequest ToReq(string windowsUserName)
        {
            return new StopJobRequest(windowsUserName)
            {
                JobId = this.JobId,
                UseRandomActivateWorker = true,
                UserName = this.StopBy
            };
        }
    }
}
