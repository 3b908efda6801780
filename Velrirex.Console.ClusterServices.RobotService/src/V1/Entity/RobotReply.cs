/*
 * Wraps an error code and message sent back as a reply.
 */
namespace Velrirex.Console.ClusterServices.RobotService.V1.Entity
{
    public class RobotReply
    {
        /// <summary>
        /// This constructor leaves ErrorCode at 0 and ErrorMessage null.
        /// </summary>
        public RobotReply() { }

        public RobotReply(int errorCode, string errorMessage)
        {
            ErrorCode = errorCode;
            ErrorMessage = errorMessage;
        }

        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }
}
