namespace Velrirex.Robot.Common
{
    /// <summary>
    /// Error codes the robot gives a job it stops itself; numbered in the console range of
    /// BraleVex.CommonLib.ErrorCodes (after DisconnectWithConsole) so that the two never collide.
    /// </summary>
    public enum ErrorCode
    {
        NoAvailableFloatingLicense = 33003,
    }
}
