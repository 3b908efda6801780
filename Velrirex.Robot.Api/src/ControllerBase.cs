using Velrirex.Robot.Api.Exceptions;
using Velrirex.Robot.Common.Models;
using Velrirex.Robot.Service.Abstractions.Controller.Api.Dto;
using Velrirex.Robot.Service.Abstractions.Entity;
using Velrirex.Robot.Service.Abstractions.Worker;
using Microsoft.AspNetCore.Mvc;
using TaskScheduler = Velrirex.Robot.Service.Abstractions.Entity.TaskScheduler;

namespace Velrirex.Robot.Api
{
    /// <summary>
    /// Base of the web API controllers. The robot service fills the static delegates when it starts
    /// the web API; an action whose delegate is not set fails.
    /// </summary>
    public abstract class ControllerBase : Microsoft.AspNetCore.Mvc.ControllerBase
    {
        /// <summary>
        /// 请求头中的用户名
        /// </summary>
        public const string UserNameHeader = "UserName";

        public static Func<string, Service.Abstractions.Service.Dto.RobotInfoDto> GetRobotInfo;
        public static Func<string, WebApiGetJobsRequest, Task<List<JobRecord>>> QueryJobs;
        public static Func<string, WebApiQueryTaskSchedulersRequest, Task<List<TaskScheduler>>> QueryTaskSchedulers;
        public static Func<string, WebApiAddTaskSchedulersRequest, Task<TaskScheduler>> AddTaskScheduler;
        public static Func<string, WebApiExecuteLocalPackageRequest, Task<string>> ExecuteLocalPackage;
        public static Func<string, WebApiPublishLocalPackageRequest, Task<string>> PublishPackage;
        public static Func<string, WebApiExecuteDgsRequest, Task<string>> ExecuteDgsFile;
        public static Func<string, WebApiGetJobLogsRequest, IEnumerable<string>> GetJobLogs;

        /// <summary>
        /// The user the request acts for, from the UserName request header; null when it is not sent.
        /// </summary>
        protected string WindowsUserNameNullable
        {
            get
            {
                var name = Request.Headers[UserNameHeader].ToString();
                return string.IsNullOrWhiteSpace(name) ? null : name;
            }
        }

        protected string WindowsUserName => WindowsUserNameNullable ?? throw new NoUserNameException();

        /// <summary>
        /// Runs the action and answers its response; a failure answers a response that carries the
        /// error code and message.
        /// </summary>
        protected async Task<IActionResult> Process<T>(Func<Task<BaseResponse<T>>> func)
        {
            try
            {
                return Ok(await func());
            }
            catch (WorkerException ex)
            {
                return BadRequest(new BaseResponse<T>().Failed((int)ex.ErrorCode, ex.Message));
            }
            catch (Exception ex)
            {
                return BadRequest(new BaseResponse<T>().Failed(ex.Message));
            }
        }
    }
}
