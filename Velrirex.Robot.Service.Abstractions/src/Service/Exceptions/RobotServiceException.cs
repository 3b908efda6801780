/*
 * Worker exception used by the service. It adds UnknownError, which builds a fresh instance on
 * each read, and two views of ErrorCode: an unknown-code check and its numeric value.
 */
using BraleVex.CommonLib;
using Velrirex.Robot.Service.Abstractions.Worker;
using System;

namespace Velrirex.Robot.Service.Abstractions.Service.Exceptions
{
    public class RobotServiceException : WorkerException
    {
        /// <summary>
        /// Reorders the arguments for the base, so message becomes the exception text and ErrorData
        /// stays null.
        /// </summary>
        public RobotServiceException(ErrorCodes errorCode, string message, Exception e) : base(errorCode, e, message) { }
        public RobotServiceException(ErrorCodes errorCode) : base(errorCode) { }

        public static RobotServiceException UnknownError
        {
            get
            {
                return new RobotServiceException(ErrorCodes.UnKnow, "Unkown error", null);
            }
        }

        public bool IsUnknowException => this.ErrorCode == ErrorCodes.UnKnow;
        public int IntErrorCode => (int)this.ErrorCode;
    }
}
