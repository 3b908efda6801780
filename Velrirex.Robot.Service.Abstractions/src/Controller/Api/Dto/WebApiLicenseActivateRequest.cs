/*
 * Web API body carrying the license text to activate.
 */
namespace Velrirex.Robot.Service.Abstractions.Controller.Api.Dto
{
    public class WebApiLicenseActivateRequest
    {
        public string License { get; set; }
    }
}
