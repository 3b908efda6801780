/*
 * Response body that pairs a machine code with the license's activation and expiry times, using
 * camel-case JSON names.
 */
using Velrirex.Robot.Service.Abstractions.Model;
using Newtonsoft.Json;

namespace Velrirex.Robot.Service.Abstractions.Controller.Api.Dto
{
    public class GetLicenseDto
    {
        [JsonProperty("machineCode")]
        public string MachineCode { get; set; }

        [JsonProperty("license")]
        public LicenseDto License { get; set; }

        public GetLicenseDto(string machineCode, License license)
        {
            this.MachineCode = machineCode;

            // With no license, License stays null. Otherwise ActivateTime maps to BeginDate and
            // ExpireTime maps to ExpireDate.
            if (license != null)
            {
                this.License = new LicenseDto
                {
                    BeginDate = license.ActivateTime,
                    ExpireDate = license.ExpireTime,
                };
            }
        }
    }
}
