/*
 * Request naming a screenshot file for a job, made on behalf of a Windows user and sid. All values
 * are fixed at construction.
 */
namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class ReportJobScreenshotRequest : UserRequestBase
    {
        public ReportJobScreenshotRequest(string windowsUserName, string sid, string jobId, string fileName) : base(windowsUserName, sid)
        {
            JobId = jobId;
            FileName = fileName;
        }

        public string JobId { get; }

        public string FileName { get; }
    }
}
