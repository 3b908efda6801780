/*
 * Web API query for the output of one job, given its JobId.
 */
using Velrirex.Robot.Service.Abstractions.Service.Dto;
using Newtonsoft.Json;

namespace Velrirex.Robot.Service.Abstractions.Controller.Api.Dto
{
    public class WebApiGetJobOutputResultRequest
    {
        public string JobId { get; set; }
        

        public GetJobOutputResuleRequest ToReq(string windowsUserName)
        {
            // Passes null as the second argument and sets UseRandomActivateWorker.
            return new GetJobOutputResuleRequest(windowsUserName, null)
            {
                JobId = this.JobId,
                UseRandomActivateWorker = true,
            };
        }
    }
}
