/*
 * License validity window, serialized as beginDate and expireDate.
 */
using Newtonsoft.Json;
using System;

namespace Velrirex.Robot.Service.Abstractions.Controller.Api.Dto
{
    public class LicenseDto
    {
        [JsonProperty("beginDate")]
        public DateTime BeginDate { get; set; }

        [JsonProperty("expireDate")]
        public DateTime ExpireDate { get; set; }
    }
}
