/*
 * Joins the local web API to the robot service. Start first sets ControllerBase's static
 * delegates, so that each web request, tagged with its user, goes to the robot service or, through
 * ProcessRequest, to that user's worker. It then starts the web app on a background task and
 * returns at once. The delegates are assigned before the web app starts, so they are in place when
 * the first request can arrive. If the web app's task fails, the error is only logged and does not
 * reach Start's caller.
 */
using Microsoft.Extensions.Configuration;
using SharedResources;
using Velrirex.Robot.Api;
using Velrirex.Robot.Common;
using Velrirex.Robot.Platform.Factory;
using Velrirex.Robot.Service.Abstractions.Controller.Api.Interface;
using Velrirex.Robot.Service.Abstractions.Service;
using Velrirex.Robot.Service.Abstractions.Service.Dto;
using Velrirex.Robot.Service.Abstractions.Service.Interface;
using Velrirex.Robot.Service.Worker;

namespace Velrirex.Robot.Service.Controller
{
    /// <summary>
    /// Serves the local web API: joins the API's delegates to the robot service and runs the web
    /// app on the configured port (setting "p", default Consts.WebApiDefaultPort) on its own task.
    /// </summary>
    public class ApiController : IApiController<UserWorker>
    {
        private static readonly VelrirexLogger _logger = VelrirexLogger.GetLogger<ApiController>();
        private readonly IConfiguration _configuration;

        public ApiController(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        public void Start(IRobotService<UserWorker> robotService)
        {
            // UseRandomActivateWorker is set here, for robot info asked through the web API. The
            // monitor's RequestMonitorInfos in the client controller builds its
            // GetRobotInfoRequest without it.
            ControllerBase.GetRobotInfo = user => robotService.GetRobotInfo(new GetRobotInfoRequest(user) { UseRandomActivateWorker = true });
            ControllerBase.QueryJobs = (user, req) => Task.FromResult(robotService.GetJobRecords(req.ToReq(user)));
            // The scheduler delegates ignore the request's own content beyond the model, and run
            // inside the user's worker through ProcessRequest. Synchronous worker results are
            // wrapped with Task.FromResult so each delegate returns a task.
            ControllerBase.QueryTaskSchedulers = (user, req) => robotService.ProcessRequest(new BaseWebApiRequest(user), w => Task.FromResult(w.QueryTaskSchedulers()));
            ControllerBase.AddTaskScheduler = (user, req) => robotService.ProcessRequest(new BaseWebApiRequest(user), w => w.SaveTaskScheduler(req.Model));
            ControllerBase.ExecuteLocalPackage = (user, req) => Task.FromResult(robotService.RunLocalPackage(req.ToReq(user)));
            ControllerBase.PublishPackage = (user, req) => robotService.ProcessRequest(req.ToReq(user), w => Task.FromResult(w.ImportLocalPackage(req.ToReq(user))));
            ControllerBase.ExecuteDgsFile = (user, req) => Task.FromResult(robotService.RunDgsFile(req.ToReq(user)));
            ControllerBase.GetJobLogs = (user, req) => robotService.GetJobLogs(req.ToReq(user));

            var port = _configuration.GetValue<int?>(Consts.ServiceRunParameterName.WebApiPort.ToString()) ?? Consts.WebApiDefaultPort;
            // The port file lies in the current user's robot data folder and is handed to
            // WebApp.Startup with the address.
            var portFile = Path.Combine(PlatformFactory.UserManager.GetCurrentUserRobotDataPath(), Consts.WebApiConfigFileName);
            // The address is the loopback one, so only this machine reaches the API. The
            // continuation runs only when the task fails and logs t.Exception, the
            // AggregateException of that task.
            Task.Run(() => WebApp.Startup($"http://127.0.0.1:{port}", true, portFile))
                .ContinueWith(t => _logger.Error(t.Exception, "web api error"), TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
