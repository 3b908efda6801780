/*
 * Asks to deactivate the local license, carrying only the caller's name and sid.
 */
namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    /// <summary>
    /// 注销本机已激活的许可信息
    /// </summary>
    public class LicenseDeactivateRequest : UserRequestBase
    {
        public LicenseDeactivateRequest(string windowsUserName, string sid) : base(windowsUserName, sid)
        {
        }
    }
}
