/*
 * Asks for robot information; it takes only a user name and passes no sid.
 */
namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class GetRobotInfoRequest: UserRequestBase
    {
        public GetRobotInfoRequest(string windowsUserName) : base(windowsUserName,null)
        {
        }
    }
}
