/*
 * Wraps an inner exception and a message together with an ErrorCodes value that callers can read
 * back.
 */
using BraleVex.CommonLib;

namespace Velrirex.Robot.Platform.IPCMigration.Exceptions;

public class VelrirexProxyException: Exception
{
    public VelrirexProxyException(ErrorCodes errorCode, Exception e, string message) : base(message, e)
    {
        ErrorCode = errorCode;
    }

    public ErrorCodes ErrorCode { get; }
}
