/*
 * Upgrade request carrying only the Windows user and sid.
 */
namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class UpgradeRequest : UserRequestBase
    {
        public UpgradeRequest(string windowsUserName, string sid) : base(windowsUserName, sid)
        {
        }
    }
}
