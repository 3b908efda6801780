namespace Velrirex.Robot.Service.Abstractions.Controller
{
    /// <summary>
    /// Marks an object through which the service calls out over one controller.
    /// </summary>
    public interface IControllerCaller
    {
    }
}
