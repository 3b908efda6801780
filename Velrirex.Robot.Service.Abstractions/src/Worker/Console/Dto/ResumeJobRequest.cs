/*
 * Asks to resume the job named by JobId.
 */
namespace Velrirex.Robot.Service.Abstractions.Worker.Console.Dto
{
    public class ResumeJobRequest
    {
        public string JobId { get; set; }
    }
}
