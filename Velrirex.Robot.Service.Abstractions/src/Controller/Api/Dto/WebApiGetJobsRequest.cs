/*
 * Web API filter for listing job records by name, status and time range, with paging by maxId and
 * limit.
 */
using Velrirex.Robot.Service.Abstractions.Model;
using Velrirex.Robot.Service.Abstractions.Service.Dto;
using Newtonsoft.Json;
using System;

namespace Velrirex.Robot.Service.Abstractions.Controller.Api.Dto
{
    public class WebApiGetJobsRequest
    {
        [JsonProperty("maxId")]
        public long? MaxId { get; set; }

        [JsonProperty("limit")]
        public int Limit { get; set; } = 10;

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Not nullable, so an omitted status arrives as the enum's default value and is still set
        /// as the Status filter.
        /// </summary>
        [JsonProperty("status")]
        public JobStatus Status { get; set; }

        [JsonProperty("startTime")]
        public DateTime? StartTime { get; set; }

        [JsonProperty("endTime")]
        public DateTime? EndTime { get; set; }

        public GetJobRecordsRequest ToReq(string windowsUserName)
        {
            // Name maps to WorkflowName.
            return new GetJobRecordsRequest(windowsUserName, null)
            {
                Count = this.Limit,
                MaxId = this.MaxId,
                WorkflowName = this.Name,
                StartDateTime = this.StartTime,
                EndDateTime = this.EndTime,
                Status = this.Status,
            };
        }
    }
}
