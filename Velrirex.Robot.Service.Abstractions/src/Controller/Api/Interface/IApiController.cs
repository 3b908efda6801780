namespace Velrirex.Robot.Service.Abstractions.Controller.Api.Interface
{
    /// <summary>
    /// The controller that serves the local web API.
    /// </summary>
    public interface IApiController<TWorker> : IController<TWorker>
    {
    }
}
