/*
 * Lists the session states a robot client reports, numbered 0 to 5 in declaration order.
 */
namespace Velrirex.Console.ClusterServices.RobotService.Enums
{
    public enum RobotClientSessionState
    {
        Inactive,
        Active,
        Limited,
        ConsoleLocked,
        ConsoleUnlocked,
        RDPSession,
    }
}
