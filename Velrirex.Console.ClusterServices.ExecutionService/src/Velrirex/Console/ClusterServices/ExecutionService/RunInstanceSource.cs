/*
 * Origin of a run instance: Console (0) by default, or Robot.
 */
namespace Velrirex.Console.ClusterServices.ExecutionService
{
    public enum RunInstanceSource
    {
        Console = 0,
        Robot = 1
    }
}
