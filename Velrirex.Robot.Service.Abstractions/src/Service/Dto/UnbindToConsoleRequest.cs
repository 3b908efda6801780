/*
 * Unbind-from-console request carrying only the Windows user and sid.
 */
namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class UnbindToConsoleRequest : UserRequestBase
    {
        public UnbindToConsoleRequest(string windowsUserName,string sid) : base(windowsUserName, sid)
        {
        }
    }
}
