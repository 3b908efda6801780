/*
 * Serves the robot's v3 HTTP endpoints, each a thin adapter that passes WindowsUserName and a
 * request object to a delegate inherited from ControllerBase and wraps the result in a
 * BaseResponse. Each handler body runs inside the base class's Process. Every handler except
 * GetRobotInfo throws NotImplementedException there when its delegate is unassigned. Handlers
 * check or reshape the request before the call, and the job query strips fields from its reply.
 * Test is the only action that bypasses both Process and the delegates.
 */
using Velrirex.Robot.Common.Models;
using Velrirex.Robot.Service.Abstractions.Controller.Api.Dto;
using Velrirex.Robot.Service.Abstractions.Entity;
using Velrirex.Robot.Service.Abstractions.Service.Dto;
using Microsoft.AspNetCore.Mvc;
using System.Linq;
using RobotInfoDto = Velrirex.Robot.Service.Abstractions.Controller.Api.Dto.RobotInfoDto;
using TaskScheduler = Velrirex.Robot.Service.Abstractions.Entity.TaskScheduler;

namespace Velrirex.Robot.Api
{
    /// <summary>
    /// [ApiController] turns model-binding failures into automatic 400 replies before an action
    /// runs, and every route below is relative to api/v3.
    /// </summary>
    [ApiController]
    [Route("api/v3")]
    public class RobotV3Controller:ControllerBase
    {
        /// <summary>
        /// GET /api/v3/robot
        /// </summary>
        [HttpGet]
        [HttpGet("robot")]
        public async Task<IActionResult> GetRobotInfo()
        {
            return await Process(() =>
            {
                // Unlike the other actions, an unassigned GetRobotInfo is not an error: info is
                // then null and is still wrapped in a new RobotInfoDto.
                var info = ControllerBase.GetRobotInfo?.Invoke(WindowsUserNameNullable);
                return Task.FromResult(new BaseResponse<RobotInfoDto>(new RobotInfoDto(info)));
            });
        }


        /// <summary>
        /// 查询作业任务
        /// </summary>
        [HttpGet("jobs")]
        public async Task<IActionResult> QueryJobsAsync([FromQuery]WebApiGetJobsRequest req)
        {
            return await Process(async () =>
            {
                if (QueryJobs is null) throw new NotImplementedException();
                // The fallback means the delegate never receives a null request, even when binding
                // produced none.
                var res = await QueryJobs.Invoke(WindowsUserName,req??new WebApiGetJobsRequest());

                // Each record loses its JobSnapshot and WorkflowPath before leaving the API, and
                // the serializer setup omits nulls, so those fields never appear in the JSON; a
                // null list passes through as a null payload.
                res?.ForEach(p =>
                {
                    p.JobSnapshot = null;
                    p.WorkflowPath = null;
                });
                
                return new BaseResponse<List<JobRecord>>(res);
            });
        }

        /// <summary>
        /// 查询定时任务
        /// </summary>
        [HttpGet("taskschedulers")]
        public async Task<IActionResult> QueryTaskSchedulerAsync()
        {
            return await Process(async () =>
            {
                if (QueryTaskSchedulers is null) throw new NotImplementedException();
                // The route takes no parameters, so the delegate always gets an empty request
                // object and only WindowsUserName varies between calls.
                var res = await QueryTaskSchedulers.Invoke(WindowsUserName,new WebApiQueryTaskSchedulersRequest());
                return new BaseResponse<List<TaskScheduler>>(res);
            });
        }

        /// <summary>
        /// 添加或设置调度任务
        /// </summary>
        [HttpPost("taskschedulers")]
        public async Task<IActionResult> CreateTaskSchedulerAsync([FromBody] TaskScheduler model)
        {
            return await Process(async () =>
            {
                if (AddTaskScheduler is null) throw new NotImplementedException();
                // The bound model is passed unchanged, and the reply carries whichever
                // TaskScheduler the delegate returns rather than the posted body.
                var res = await AddTaskScheduler(WindowsUserName, new WebApiAddTaskSchedulersRequest
                {
                    Model = model
                });
                return new BaseResponse<TaskScheduler>(res);
            });
        }


        /// <summary>
        /// /api/v3/packages/execute
        /// </summary>
        [HttpPost("packages/execute")]
        public async Task<IActionResult> ExecuteFromPackage([FromBody] WebApiExecuteLocalPackageRequest req)
        {
            return await Process(async () =>
            {
                if (ExecuteLocalPackage is null) throw new NotImplementedException();
                // This route selects a package by name and version, so both are required, and the
                // id fields are then cleared so the delegate sees only one way of identifying the
                // package; the id route below does the reverse.
                if (string.IsNullOrWhiteSpace(req.PackageName)) throw new ArgumentNullException(nameof(req.PackageName));
                if (string.IsNullOrWhiteSpace(req.PackageVersion)) throw new ArgumentNullException(nameof(req.PackageVersion));
                req.PackageId = null;
                req.PackageVersionId = null;
                var res = await ExecuteLocalPackage(WindowsUserName, req);
                return new BaseResponse<string>(res);
            });
        }

        /// <summary>
        /// /api/v3/packages/b035ce49-e739-4eed-9e7f-0d41387b16de/db9f07daf5a24e48a551654e5864ba9a/execute
        /// </summary>
        [HttpPost("packages/{packageId}/{packageVersionId}/execute")]
        public async Task<IActionResult> ExecuteFromPackageIdWithArgs([FromRoute] string packageId, [FromRoute] string packageVersionId, [FromBody] WebApiExecuteLocalPackageRequest req)
        {
            return await Process(async () =>
            {
                if (ExecuteLocalPackage is null) throw new NotImplementedException();

                // The ids come from the route and overwrite anything in the body, while name and
                // version are cleared; a missing body becomes an empty request, so arguments are
                // optional here.
                req ??= new WebApiExecuteLocalPackageRequest();
                req.PackageId = packageId;
                req.PackageVersionId = packageVersionId;
                req.PackageName = null;
                req.PackageVersion = null;
                var res = await ExecuteLocalPackage(WindowsUserName, req);
                return new BaseResponse<string>(res);
            });
        }

        /// <summary>
        /// /api/v3/packages
        /// </summary>
        [HttpPost("packages")]
        public async Task<IActionResult> PublishPackageAsync([FromBody] WebApiPublishLocalPackageRequest req)
        {
            return await Process(async () =>
            {
                if (PublishPackage is null) throw new NotImplementedException();

                #region Check Params
                if (string.IsNullOrWhiteSpace(req.FilePath)) throw new ArgumentNullException(nameof(req.FilePath));
                // The existence check runs on the file system of the machine hosting this API, so
                // FilePath must be a path on that host, not on the client.
                if (!System.IO.File.Exists(req.FilePath)) throw new FileNotFoundException("file not found", req.FilePath);
                if (string.IsNullOrWhiteSpace(req.Name)) throw new ArgumentNullException(nameof(req.Name));
                if (string.IsNullOrWhiteSpace(req.Version)) throw new ArgumentNullException(nameof(req.Version));
                if (string.IsNullOrWhiteSpace(req.PublishUser)) throw new ArgumentNullException(nameof(req.PublishUser));
                #endregion

                req = req ?? new WebApiPublishLocalPackageRequest();
                var res = await PublishPackage(WindowsUserName, req);
                return new BaseResponse<string>(res);
            });
        }


        /// <summary>
        /// /api/v3/dgs/execute
        /// </summary>
        [HttpPost("dgs/execute")]
        public async Task<IActionResult> ExecuteFromDgs([FromBody] WebApiExecuteDgsRequest req)
        {
            return await Process(async () =>
            {
                if (ExecuteDgsFile is null) throw new NotImplementedException();

                #region Check Params

                // DgsPath must name an existing file on the hosting machine; otherwise
                // FileNotFoundException is raised before the delegate runs.
                if (string.IsNullOrWhiteSpace(req.DgsPath)) throw new ArgumentNullException(nameof(req.DgsPath));
                if (!System.IO.File.Exists(req.DgsPath)) throw new FileNotFoundException(req.DgsPath);
                #endregion

                var res = await ExecuteDgsFile(WindowsUserName, req);
                return new BaseResponse<string>(res);
            });
        }

        /// <summary>
        /// /api/v3/jobs/{jobId}/logs
        /// </summary>
        [HttpGet("jobs/{jobId}/logs")]
        public async Task<IActionResult> GetJobLogsAsync([FromRoute] string jobId, [FromQuery] WebApiGetJobLogsRequest req)
        {
            return await Process(async () =>
            {
                if (GetJobLogs is null) throw new NotImplementedException();

                #region Check Params

                if (string.IsNullOrWhiteSpace(jobId)) throw new ArgumentNullException(nameof(jobId));
                #endregion

                // The route value overwrites any JobId given in the query string.
                req = req ?? new WebApiGetJobLogsRequest();
                req.JobId = jobId;
                string log = null;
                // Log lines are joined with the platform newline, so the two lines started and
                // done become started, a newline, then done; an empty or null result leaves log
                // null rather than an empty string.
                var logs = GetJobLogs?.Invoke(WindowsUserName, req);
                if (logs != null && logs.Any())
                {
                    log = string.Join(Environment.NewLine, logs);
                }
                return new BaseResponse<string>(log);
            });
        }

        /// <summary>
        /// Returns an empty 200 without going through Process or any delegate, so it answers even
        /// when none are assigned.
        /// </summary>
        [HttpPost("test")]
        public IActionResult Test()
        {
            return Ok();
        }
    }
}
