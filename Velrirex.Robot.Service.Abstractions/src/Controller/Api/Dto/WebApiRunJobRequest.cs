/*
 * Web API body for running a package file, read through the JSON names packagePath, cultureLang
 * and arguments; ToDgsReq turns it into a RunDgsFileRequest.
 */
using Velrirex.Robot.Common;
using Velrirex.Robot.Common.Enums;
using Velrirex.Robot.Service.Abstractions.Service.Dto;
using Velrirex.Robot.Service.Abstractions.Worker.Job.Dto;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Velrirex.Robot.Service.Abstractions.Controller.Api.Dto
{
    public class WebApiRunJobRequest
    {
        [JsonProperty("packagePath")]
        public string PackagePath { get; set; }
        [JsonProperty("cultureLang")]
        public string CultureLang { get; set; }

        /// <summary>
        /// CultureLang starts as the default culture's string, and Newtonsoft keeps that value when
        /// the JSON has no cultureLang.
        /// </summary>
        public WebApiRunJobRequest()
        {
            CultureLang = Cultures.DefaultCulture.ToString();
        }

        [JsonProperty("arguments")]
        public List<ArgumentItem> Arguments { get; set; }
        public RunDgsFileRequest ToDgsReq(string windowsUserName)
        {
            // PackagePath becomes DgsPath and TriggeredBy is fixed to ConsoleApi; CultureLang is
            // not passed on.
            return new RunDgsFileRequest(windowsUserName)
            {
                Arguments = this.Arguments.ToArgument(),
                UseRandomActivateWorker = true,
                DgsPath = this.PackagePath,
                TriggeredBy = JobTriggeredType.ConsoleApi
            };
        }
    }
}
