/*
 * Carries a web-interface request for one job's log lines and turns it into a service log query
 * under the caller's Windows user name, copying the job id, log type and paging values.
 */
using Velrirex.Robot.Service.Abstractions.Model;
using Velrirex.Robot.Service.Abstractions.Service.Dto;
using Newtonsoft.Json;
using System;

namespace Velrirex.Robot.Service.Abstractions.Controller.Api.Dto
{
    public class WebApiGetJobLogsRequest
    {
        public string JobId { get; set; }

        /// <summary>
        /// When maxCount is omitted, 100 lines are requested; to page with that default, raise
        /// SkipLineCount by 100 per call: 0, then 100, then 200.
        /// </summary>
        [JsonProperty("maxCount")]
        public int MaxLineCount { get; set; } = 100;
        [JsonProperty("type")]
        public LogType Type { get; set; }

        /// <summary>
        /// Lines skipped from the start, for paging through a long log.
        /// </summary>
        public int SkipLineCount { get; set; } = 0;

        public GetJobLogsRequest ToReq(string windowsUserName)
        {
            return new GetJobLogsRequest(windowsUserName, null)
            {
                JobId = this.JobId,
                UseRandomActivateWorker = true,
                MaxLineCount = this.MaxLineCount,
                SkipLineCount = this.SkipLineCount,
                LogType = this.Type,
            };
        }
    }
}
