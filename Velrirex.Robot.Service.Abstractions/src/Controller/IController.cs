/*
 * A controller is started with a robot service for its worker type. The second form also builds a
 * TCaller for a user context, and TCaller is covariant.
 */
using Velrirex.Robot.Service.Abstractions.Service.Interface;

namespace Velrirex.Robot.Service.Abstractions.Controller
{
    public interface IController<TWorker>
    {
        void Start(IRobotService<TWorker> robotService);
    }
    public interface IController<TWorker, out TCaller> : IController<TWorker> where TCaller : IControllerCaller
    {
        TCaller GenerateCaller(Worker.UserContext context);
    }
}
