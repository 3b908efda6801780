/*
 * Empty web API request for querying task schedulers, with no fields.
 */
namespace Velrirex.Robot.Service.Abstractions.Controller.Api.Dto
{
    public class WebApiQueryTaskSchedulersRequest
    {
        public WebApiQueryTaskSchedulersRequest()
        {

        }
    }
}
