/*
 * Carries the id of a job to pause, and passes the requesting Windows user name and sid to
 * UserRequestBase.
 */
namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    /// <summary>
    /// Pauses the job with this id.
    /// </summary>
    public class PauseJobRequest : UserRequestBase
    {
        public string JobId { get; set; }

        public PauseJobRequest(string windowsUserName, string sid) : base(windowsUserName, sid)
        {
        }

        /// <summary>
        /// Here the base gets a null sid.
        /// </summary>
        public PauseJobRequest(string windowsUserName) : base(windowsUserName, null)
        {
        }
    }
}
