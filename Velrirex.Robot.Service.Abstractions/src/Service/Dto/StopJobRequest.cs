/*
 * Identifies the job to stop by id and records the user name given with the request.
 */
namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class StopJobRequest : UserRequestBase
    {
        public string JobId { get; set; }

        public string UserName { get; set; }

        public StopJobRequest(string windowsUserName, string sid) : base(windowsUserName, sid)
        {
        }

        public StopJobRequest(string windowsUserName) : base(windowsUserName, null)
        {
        }

        /// <summary>
        /// Copies JobId and UserName from another request under a new Windows user name and drops
        /// its sid.
        /// </summary>
        public StopJobRequest(StopJobRequest req, string windowsUserName)
            : base(windowsUserName, null)
        {
            JobId = req.JobId;
            UserName = req.UserName;
        }
    }
}
