/*
 * Asks for the status of the job named by JobId, for the given user name and sid.
 */
namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class GetJobStatusRequest : UserRequestBase
    {
        public string JobId { get; set; }

        public GetJobStatusRequest(string windowsUserName, string sid) : base(windowsUserName, sid)
        {
        }
    }
}
