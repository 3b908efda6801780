/*
 * Kinds of refresh that are delivered through ConsoleBase.OnRefreshReceived.
 */
namespace Velrirex.Robot.Service.Abstractions.Model
{
    public enum ConsoleRefreshDataType
    {
        TaskScheduler = 0,
        JobStatusChanged = 1
    }
}
