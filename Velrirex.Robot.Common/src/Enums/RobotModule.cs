/*
 * Robot component identifiers with implicit values 0 to 3, in declaration order.
 */
namespace Velrirex.Robot.Common.Enums
{
    public enum RobotModule
    {
        Monitor,
        Service,
        Console,
        RobotMonitorService
    }
}
