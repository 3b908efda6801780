/*
 * Asks for the license activated on this machine, carrying only the caller's name and sid.
 */
namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    /// <summary>
    /// 查询本机已经激活的许可信息
    /// </summary>
    public class GetLocalLicenseInfoRequest : UserRequestBase
    {
        public GetLocalLicenseInfoRequest(string windowsUserName, string sid) : base(windowsUserName, sid)
        {
        }
    }
}
