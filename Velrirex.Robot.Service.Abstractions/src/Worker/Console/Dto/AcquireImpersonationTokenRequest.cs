/*
 * Asks for an impersonation token for a user id and a job.
 */
namespace Velrirex.Robot.Service.Abstractions.Worker.Console.Dto
{
    public class AcquireImpersonationTokenRequest
    {
        public string UserId { get; set; }

        public string JobId { get; set; }
    }
}
