/*
 * Asks for the output result of the job named by JobId, for the given user.
 */
namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class GetJobOutputResuleRequest : UserRequestBase
    {
        public string JobId { get; set; }

        public GetJobOutputResuleRequest(string windowsUserName, string sid) : base(windowsUserName, sid)
        {
        }
    }
}
