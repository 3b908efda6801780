/*
 * Carries a web-interface status query for one job and turns it into a service status request
 * under the caller's Windows user name, copying only the job id.
 */
using Velrirex.Robot.Service.Abstractions.Model;
using Velrirex.Robot.Service.Abstractions.Service.Dto;
using Newtonsoft.Json;

namespace Velrirex.Robot.Service.Abstractions.Controller.Api.Dto
{
    public class WebApiGetJobStatusRequest
    {
        public string JobId { get; set; }

        /// <summary>
        /// Any active worker may answer the status query.
        /// </summary>
        public GetJobStatusRequest ToReq(string windowsUserName)
        {
            return new GetJobStatusRequest(windowsUserName, null)
            {
                JobId = this.JobId,
                UseRandomActivateWorker = true,
            };
        }
    }
}
