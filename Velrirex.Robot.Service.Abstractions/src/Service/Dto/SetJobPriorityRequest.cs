/*
 * Names the job whose priority is to be set, on behalf of a Windows user and sid.
 */
namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class SetJobPriorityRequest : UserRequestBase
    {
        public string JobId { get; set; }

        public SetJobPriorityRequest(string windowsUserName, string sid) : base(windowsUserName, sid)
        {
        }
    }
}
