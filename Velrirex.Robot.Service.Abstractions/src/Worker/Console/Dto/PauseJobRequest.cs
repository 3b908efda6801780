/*
 * Asks to pause the job named by JobId.
 */
namespace Velrirex.Robot.Service.Abstractions.Worker.Console.Dto
{
    public class PauseJobRequest
    {
        public string JobId { get; set; }
    }
}
