/*
 * Heartbeat from a job executor. It passes no sid to the base and reports a job id and a
 * connection id.
 */
using Velrirex.Robot.Service.Abstractions.Worker;

namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class ExecutorHeartbeatRequest:UserRequestBase
    {
        public ExecutorHeartbeatRequest(string windowsUserName) : base(windowsUserName,null) {
        }

        public string JobId { get; set; }

        public string ConnectionId { get; set; }
    }
}
