/*
 * Web API request to run a file by its dgsPath, converted into a RunDgsFileRequest.
 */
using Velrirex.Robot.Service.Abstractions.Entity;
using Velrirex.Robot.Service.Abstractions.Worker.Job.Dto;

namespace Velrirex.Robot.Service.Abstractions.Controller.Api.Dto
{
    public class WebApiExecuteDgsRequest:WebApiBaseExecuteRequest<RunDgsFileRequest>
    {
        [Newtonsoft.Json.JsonProperty("dgsPath")]
        public string DgsPath { get; set; }

        public override RunDgsFileRequest ToReq(string windowsUserName)
        {
            // The path is set first, then HandleRequest fills in the shared run settings.
            var dto = new RunDgsFileRequest(windowsUserName, null)
            {
                DgsPath = DgsPath,
            };

            HandleRequest(dto);
            return dto;
        }
    }
}
