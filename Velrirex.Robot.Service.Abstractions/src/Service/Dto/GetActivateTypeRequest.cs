/*
 * Asks for the activation type, carrying only the caller's name and sid.
 */
namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class GetActivateTypeRequest: UserRequestBase
    {
        public GetActivateTypeRequest(string windowsUserName, string sid): base(windowsUserName, sid){
        }
    }
}
