/*
 * License activation and expiry dates together with the raw license text.
 */
using System;

namespace Velrirex.Robot.Service.Abstractions.Controller.Client.Dto
{
    public class LicenseInfoDto
    {
        public DateTime ActivateDate { get; set; }

        public DateTime ExpireDate { get; set; }

        public string Raw { get; set; }
    }
}
