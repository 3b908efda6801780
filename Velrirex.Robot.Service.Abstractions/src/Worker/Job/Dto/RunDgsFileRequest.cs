/*
 * Runs a job from the file at DgsPath with the shared run options; the one-argument constructor
 * passes no sid to the base.
 */
using Velrirex.Robot.Service.Abstractions.Service.Dto;

namespace Velrirex.Robot.Service.Abstractions.Worker.Job.Dto
{
    public class RunDgsFileRequest : BaseRunJobRequest
    {
        public RunDgsFileRequest(string windowsUserName, string sid) : base(windowsUserName, sid)
        {
        }

        public RunDgsFileRequest(string windowsUserName) : base(windowsUserName, null)
        {
        }
        /// <summary>
        /// Dgs文件路径
        /// </summary>
        public string DgsPath { get; set; }
    }
}
