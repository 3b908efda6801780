/*
 * Activation request built from a Windows user name and license text, with the other two
 * ActivateRequestModel values left null and UseRandomActivateWorker set.
 */
using Velrirex.Robot.Service.Abstractions.Model;
using Velrirex.Robot.Service.Abstractions.Service.Dto;

namespace Velrirex.Robot.Service.Abstractions.Controller.Api.Dto
{
    public class LicenseActivateRequest : ActivateRequest
    {
        public LicenseActivateRequest(string windowsUserName, string license)
            : base(windowsUserName, new ActivateRequestModel(null, license, null))
        {
            this.UseRandomActivateWorker = true;
        }
    }
}
