/*
 * Result code and message for a robot call.
 */
namespace Velrirex.Console.ClusterServices.RobotService.DTO
{
    public class RobotReply
    {
        public RobotReply()
        {
        }

        public RobotReply(int errorCode, string errorMessage)
        {
            ErrorCode = errorCode;
            ErrorMessage = errorMessage;
        }

        public int ErrorCode { get; set; }

        public string ErrorMessage { get; set; }

        /// <summary>
        /// Success means a code of zero, so a reply from the parameterless constructor counts as
        /// success.
        /// </summary>
        public bool IsSuccess => ErrorCode == 0;

        public void SetErrorCode(int errorCode)
        {
            ErrorCode = errorCode;
            // The message becomes the code's decimal text, e.g. 1003 gives "1003".
            ErrorMessage = errorCode.ToString();
        }
    }
}
