/*
 * Exception carrying an ErrorCodes value and optional ErrorData text. Three constructors use the
 * code's string form as the message; the fourth takes an explicit message.
 */
using BraleVex.CommonLib;
using System;

namespace Velrirex.Robot.Service.Abstractions.Worker
{
    /// <summary>
    /// Task related error
    /// </summary>
    public class WorkerException : Exception
    {
        public WorkerException(ErrorCodes errorCode, string errorData = null) : base(errorCode.ToString())
        {
            ErrorCode = errorCode;
            ErrorData = errorData;
        }

        /// <summary>
        /// Same as the first constructor, but also keeps the inner exception e.
        /// </summary>
        public WorkerException(ErrorCodes errorCode,string errorData, Exception e) : base(errorCode.ToString(), e)
        {
            ErrorCode = errorCode;
            ErrorData = errorData;
        }

        /// <summary>
        /// ErrorData stays null with this constructor and the next.
        /// </summary>
        public WorkerException(ErrorCodes errorCode, Exception e) : base(errorCode.ToString(), e)
        {
            ErrorCode = errorCode;
        }

        public WorkerException(ErrorCodes errorCode ,Exception e,string message ) : base(message, e) {
           ErrorCode = errorCode;
         }

        public ErrorCodes ErrorCode { get; }

        public string ErrorData { get; }
    }
}
