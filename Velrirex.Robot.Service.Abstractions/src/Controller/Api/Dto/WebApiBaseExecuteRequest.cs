/*
 * Base for web API run requests. It holds the JSON settings for recording, screenshots, admin
 * mode, timeout, culture and arguments. Each subclass's ToReq builds its own job request and then
 * copies these settings into it through HandleRequest.
 */
using static Velrirex.Robot.Common.Cultures;
using Velrirex.Robot.Common.Enums;
using Velrirex.Robot.Common.Models;
using Velrirex.Robot.Common;
using Velrirex.Robot.Service.Abstractions.Entity;
using Velrirex.Robot.Service.Abstractions.Service.Dto;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Velrirex.Robot.Service.Abstractions.Controller.Api.Dto
{
    public abstract class WebApiBaseExecuteRequest<T>
    {
        public WebApiBaseExecuteRequest()
        {
            // Default culture name, replaced when the JSON holds cultureLang.
            this.CultureLang = DefaultCulture.ToString();
        }

        [JsonProperty("EnableRecordVideo")]
        public bool EnableRecordVideo { get; set; }


        [JsonProperty("RunAsAdmin")]
        public bool? RunAsAdmin { get; set; }

        [JsonProperty("VideoRecordType")]
        public JobVideoRecordType VideoRecordType { get; set; }

        [JsonProperty("TimeoutSetting")]
        public TimeoutSetting Timeout { get; set; }
        [JsonProperty("EnableScreenshotRecord")]
        public bool EnableScreenshotRecord { get; set; }

        [JsonProperty("cultureLang")]
        public string CultureLang { get; set; }


        [JsonProperty("arguments")]
        public List<ArgumentItem> Arguments { get; set; }

        public abstract T ToReq(string windowsUserName);

        /// <summary>
        /// Marks the request as triggered by the web API and sets RunInLocalRdpSession to false.
        /// Arguments becomes null when the list is null or empty. The argument conversion is lazy,
        /// so changes made to the list before the arguments are enumerated still show.
        /// </summary>
        protected void HandleRequest(BaseRunJobRequest req)
        {
            req.TriggeredBy = JobTriggeredType.WebApi;
            req.EnableRecordVideo = this.EnableRecordVideo;
            req.VideoRecordType = VideoRecordType;
            req.RunAsAdmin = this.RunAsAdmin;
            req.Timeout = this.Timeout;
            req.IsNeedScreenshot = this.EnableScreenshotRecord;
            req.RunInLocalRdpSession = false;
            req.Arguments = this.Arguments.ToArgument();
        }
    }
}
