/*
 * Asks for the machine code, carrying only the caller's name and sid.
 */
namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class GetMachineCodeRequest : UserRequestBase
    {
        public GetMachineCodeRequest(string windowsUserName, string sid): base(windowsUserName,sid)
        {
        }
    }
}
