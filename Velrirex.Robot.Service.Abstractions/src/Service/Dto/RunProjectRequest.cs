/*
 * Run request for a project given by its path.
 */
namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class RunProjectRequest : BaseRunJobRequest
    {
        public RunProjectRequest(string windowsUserName, string sid) : base(windowsUserName, sid)
        {
        }

        public string ProjectPath { get; set; }
    }
}
