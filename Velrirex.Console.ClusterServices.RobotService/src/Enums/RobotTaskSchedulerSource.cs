/*
 * Marks whether a task scheduler came from the robot or from the console.
 */
namespace Velrirex.Console.ClusterServices.RobotService.Enums
{
    public enum RobotTaskSchedulerSource
    {
        Robot=0,

        Console=1,
    }
}
