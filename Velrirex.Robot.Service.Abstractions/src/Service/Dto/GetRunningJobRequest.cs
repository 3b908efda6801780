/*
 * Asks for the running job or jobs, carrying only the caller's name and sid.
 */
using Velrirex.Robot.Service.Abstractions.Model;

namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class GetRunningJobRequest: UserRequestBase
    {
        public GetRunningJobRequest(string windowsUserName, string sid): base(windowsUserName,sid)
        {
        }
    }
}
