/*
 * Reports a job start by job id on behalf of a Windows user, with a null sid.
 */
namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class ReportJobStartRequest : UserRequestBase
    {
        public string JobId { get; set; }

        public ReportJobStartRequest(string windowsUserName) : base(windowsUserName, null)
        {
        }
    }
}
