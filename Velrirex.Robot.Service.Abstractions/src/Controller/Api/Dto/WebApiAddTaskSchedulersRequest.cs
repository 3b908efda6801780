/*
 * Web API body that wraps one TaskScheduler entity, under Model, to be added.
 */
using TaskScheduler = Velrirex.Robot.Service.Abstractions.Entity.TaskScheduler;
using Newtonsoft.Json;
namespace Velrirex.Robot.Service.Abstractions.Controller.Api.Dto
{
    public class WebApiAddTaskSchedulersRequest
    {
        public TaskScheduler Model { get; set; }
    }
}
