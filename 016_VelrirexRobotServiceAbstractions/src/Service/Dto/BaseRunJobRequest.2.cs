using Velrirex.Robot.Service.Abstractions.Entity;

namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    /// <summary>
    /// Shared base for every request that starts a job.
    /// </summary>
    public class BaseRunJobRequest : UserRequestBase
    {
        public BaseRunJobRequest(string windowsUserName, string sid) : base(windowsUserName, sid)
        {
        }
    }
}
