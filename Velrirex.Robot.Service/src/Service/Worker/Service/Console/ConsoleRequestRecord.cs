using Velrirex.Robot.Common;

namespace Velrirex.Robot.Service.Worker.Service.Console
{
    /// <summary>
    /// A report to the console that failed and waits to be sent again: RetryApi names the call,
    /// RequestJson holds its request, and the robot id, console version and sku name the binding it
    /// was made under.
    /// </summary>
    public class ConsoleRequestRecord
    {
        public Guid Id { get; set; }

        public string RobotId { get; set; }

        public ConsoleVersion ConsoleVersion { get; set; }

        public Sku ConsoleRobotSku { get; set; }

        public int RetryCount { get; set; }

        public string RequestJson { get; set; }

        public ConsoleRetryApi RetryApi { get; set; }

        public DateTime? LastRetryTime { get; set; }
    }
}
