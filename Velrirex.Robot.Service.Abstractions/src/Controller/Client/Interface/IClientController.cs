namespace Velrirex.Robot.Service.Abstractions.Controller.Client.Interface
{
    /// <summary>
    /// The controller towards the monitor and the executors; its callers reach them.
    /// </summary>
    public interface IClientController<TWorker> : IController<TWorker, IClientControllerCaller>
    {
    }
}
