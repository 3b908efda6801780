/*
 * Web API reply to an activation, giving the resulting license's begin and expiry dates.
 */
using Velrirex.Robot.Service.Abstractions.Model;
using Newtonsoft.Json;

namespace Velrirex.Robot.Service.Abstractions.Controller.Api.Dto
{
    public class WebApiLicenseActivateResponse
    {
        public WebApiLicenseActivateResponse(License license)
        {
            // A null license leaves License null. Otherwise ActivateTime and ExpireTime are
            // copied.
            if (license != null)
            {
                this.License = new LicenseDto
                {
                    BeginDate = license.ActivateTime,
                    ExpireDate = license.ExpireTime,
                };
            }
        }

        [JsonProperty("license")]
        public LicenseDto License { get; set; }
    }
}
