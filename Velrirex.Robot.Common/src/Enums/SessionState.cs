/*
 * Session states numbered explicitly 0 to 5; Inactive is the zero default.
 */
namespace Velrirex.Robot.Common.Enums
{
    public enum SessionState
    {
        Inactive = 0,

        Active = 1,

        Limited = 2,

        Locked = 3,

        Unlocked = 4,

        RDPSession = 5
    }
}
