/*
 * Exception carrying a RobotHubExceptionCode. When no non-blank message is given, the base Message
 * falls back to the code's name, and ErrorMessage applies the same fallback each time it is read.
 */
namespace Velrirex.Console.ClusterServices.RobotClient
{
    using Velrirex.Console.ClusterServices.RobotService.Enums;

    using System;

    public class RobotHubException : Exception
    {
        public RobotHubExceptionCode ErrorCode { get; set; }

        private string _message;

        public string ErrorMessage
        {
            get
            {
                // A null, empty or whitespace message yields ErrorCode.ToString(), e.g. the first
                // constructor leaves ErrorCode at the enum's default.
                if (string.IsNullOrWhiteSpace(this._message))
                {
                    return this.ErrorCode.ToString();
                }

                return this._message;
            }

            set
            {
                this._message = value;
            }
        }

        public RobotHubException(Exception innerException = null)
            : base(string.Empty, innerException)
        {
        }

        public RobotHubException(RobotHubExceptionCode errorCode, Exception innerException = null)
            : base(errorCode.ToString(), innerException)
        {
            this.ErrorCode = errorCode;
        }

        public RobotHubException(RobotHubExceptionCode errorCode, string message, Exception innerException = null)
            : base(string.IsNullOrWhiteSpace(message) ? errorCode.ToString() : message, innerException)
        {
            // Stores the raw message rather than the fallback, so a later ErrorMessage read
            // re-applies the fallback and reflects any change to ErrorCode.
            this._message = message;
            this.ErrorCode = errorCode;
        }
    }
}
