/*
 * Service settings; IsSingleton defaults to false.
 */
namespace Velrirex.Robot.Service.Abstractions.Worker
{
    public class ServiceConfig
    {
        public bool IsSingleton { get; set; }
    }
}
