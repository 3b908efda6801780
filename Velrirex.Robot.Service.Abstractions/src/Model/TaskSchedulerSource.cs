/*
 * Origin of a task scheduler, where Console implicitly takes the value 1.
 */
namespace Velrirex.Robot.Service.Abstractions.Model
{
    public enum TaskSchedulerSource
    {
        Local = 0,
        Console
    }
}
