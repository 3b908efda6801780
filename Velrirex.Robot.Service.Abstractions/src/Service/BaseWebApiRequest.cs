/*
 * Request base for web API calls: it passes no sid to UserRequestBase and turns on
 * UseRandomActivateWorker.
 */
using Velrirex.Robot.Service.Abstractions.Service.Dto;

namespace Velrirex.Robot.Service.Abstractions.Service
{
    public class BaseWebApiRequest : UserRequestBase
    {
        public BaseWebApiRequest(string windowsUserName) : base(windowsUserName, null) {
            this.UseRandomActivateWorker = true;
        }
    }
}
