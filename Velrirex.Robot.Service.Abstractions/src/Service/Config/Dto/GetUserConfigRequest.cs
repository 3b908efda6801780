/*
 * Asks for a user's configuration, passing only the Windows user name and sid to UserRequestBase.
 */
using Velrirex.Robot.Service.Abstractions.Service.Dto;

namespace Velrirex.Robot.Service.Abstractions.Service.Config.Dto
{
    public class GetUserConfigRequest : UserRequestBase
    {
        public GetUserConfigRequest(string windowsUserName, string sid) : base(windowsUserName, sid)
        {
        }
    }
}
