/*
 * Identifies the job to resume by id. The one-argument constructor leaves the sid null.
 */
namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class ResumeJobRequest : UserRequestBase
    {
        public string JobId { get; set; }

        public ResumeJobRequest(string windowsUserName, string sid) : base(windowsUserName, sid)
        {
        }

        public ResumeJobRequest(string windowsUserName) : base(windowsUserName, null)
        {
        }
    }
}
