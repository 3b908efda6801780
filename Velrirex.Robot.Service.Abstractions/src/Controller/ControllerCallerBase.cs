/*
 * Base for IControllerCaller implementations. It keeps the UserContext they were built with so
 * subclasses can read it.
 */
using Velrirex.Robot.Service.Abstractions.Entity;
using Velrirex.Robot.Service.Abstractions.Service.Dto;
using Velrirex.Robot.Service.Abstractions.Worker;
using Velrirex.Robot.Service.Abstractions.Worker.Job.Dto;
using Newtonsoft.Json;
using Velrirex.Robot.Common.Models;

namespace Velrirex.Robot.Service.Abstractions.Controller
{
    public abstract class ControllerCallerBase : IControllerCaller
    {
        protected UserContext UserContext { get; }

        protected ControllerCallerBase(UserContext context)
        {
            // Stored as given; null is not rejected.
            UserContext = context;
        }
    }
}
