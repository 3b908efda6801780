/*
 * Declares the exception types for console communication. All of them derive from
 * ConsoleExceptionBase, so one handler can catch every console failure. Most are markers whose
 * type alone carries the meaning. ConsoleException adds a ConsoleErrorCode, and several types can
 * wrap an inner exception.
 */
using System;

namespace Velrirex.Robot.ConsoleAPI.Exceptions
{
    public class ConnectionInvalidException : ConsoleExceptionBase
    {
        public ConnectionInvalidException() { }
        /// <summary>
        /// The message is a fixed prefix plus the inner exception's message; passing null throws
        /// NullReferenceException before the base constructor runs.
        /// </summary>
        public ConnectionInvalidException(Exception e) : base("connection invalid:" + e.Message, e) { }
    }

    /// <summary>
    /// Values run from 0 to 8 with Unknown last, so a default ConsoleErrorCode is
    /// Login_PasswordOrUserNameError, not Unknown.
    /// </summary>
    public enum ConsoleErrorCode
    {
        Login_PasswordOrUserNameError = 0,
        User_NotLogin = 1,
        Resource_NotFound = 2,
        NoPermission = 3,
        InternalServerError = 4,
        BadRequest = 5,
        NetworkError = 6,
        InvalidRefreshToken = 7,
        Unknown = 8
    }

    public class ConsoleException : ConsoleExceptionBase
    {
        public ConsoleErrorCode ErrorCode { get; private set; }

        /// <summary>
        /// Without a message, Exception supplies its default text naming the type.
        /// </summary>
        public ConsoleException(ConsoleErrorCode errorCode)
        {
            ErrorCode = errorCode;
        }

        public ConsoleException(ConsoleErrorCode errorCode, string message) : base(message)
        {
            this.ErrorCode = errorCode;
        }
    }

    /// <summary>
    /// Console 交互时候的exception
    /// </summary>
    public class ConsoleExceptionBase : Exception
    {
        /// <summary>
        /// The constructors are protected, so only subclasses can create instances.
        /// </summary>
        protected ConsoleExceptionBase()
        {
        }

        protected ConsoleExceptionBase(string message) : base(message)
        {
        }

        protected ConsoleExceptionBase(string v, Exception e) : base(v, e)
        {
        }
    }

    public class ConsoleVersionNotSupportException : ConsoleExceptionBase
    {
        public ConsoleVersionNotSupportException() { }
        /// <summary>
        /// A null message makes Exception fall back to its default text while e is kept as
        /// InnerException; the same applies to the other types that pass null.
        /// </summary>
        public ConsoleVersionNotSupportException(Exception e) : base(null, e) { }
    }

    public class DuplicateConnectionException : ConsoleExceptionBase
    {
        public DuplicateConnectionException()
        {
        }
    }

    public class InvalidConnectionString : ConsoleExceptionBase
    {
        /// <summary>
        /// Same prefix pattern as ConnectionInvalidException; a null e throws before the base
        /// constructor runs.
        /// </summary>
        public InvalidConnectionString(Exception e) : base("connection string invalid:" + e.Message, e)
        {
        }

        public InvalidConnectionString()
        {
        }
    }

    public class InvalidTokenException : ConsoleExceptionBase
    {
        public InvalidTokenException()
        {
        }
    }

    public class MessageTooLongException : ConsoleExceptionBase
    {
        public MessageTooLongException()
        {
        }
    }

    public class NeedDowngradeException : ConsoleExceptionBase
    {
        public NeedDowngradeException() { }
        public NeedDowngradeException(Exception e) : base(null, e) { }
    }

    public class NetworkErrorException : ConsoleExceptionBase
    {
        public NetworkErrorException() { }
        public NetworkErrorException(Exception e) : base(null, e) { }
    }

    public class NotSupportWebSocketException : ConsoleExceptionBase
    {
        public NotSupportWebSocketException()
        {
        }
    }

    public class RobotUnlicensedException : ConsoleExceptionBase
    {
        public RobotUnlicensedException()
        {
        }
    }

    public class ServerErrorException : ConsoleExceptionBase
    {
        public ServerErrorException() { }
        public ServerErrorException(Exception e) : base(null, e) { }
    }

    public class SkuNotMatchedException : ConsoleExceptionBase
    {
        public SkuNotMatchedException()
        {
        }
    }
}
