/*
 * Asks to activate a license with the given LicenseKey, for this user and sid.
 */
namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class LicenseActivateRequest : UserRequestBase
    {
        public string LicenseKey { get; set; }

        public LicenseActivateRequest(string windowsUserName, string sid) : base(windowsUserName, sid)
        {
        }
    }
}
