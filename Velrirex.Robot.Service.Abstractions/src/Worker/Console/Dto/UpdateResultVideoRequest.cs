/*
 * Pairs a job id with a video id.
 */
namespace Velrirex.Robot.Service.Abstractions.Worker.Console.Dto
{
    public class UpdateResultVideoRequest
    {
        public string JobId { get; set; }

        public string VideoId { get; set; }
    }
}
