using Velrirex.Robot.Service.Abstractions.Controller.Api.Dto;

namespace Velrirex.Robot.Api.Request
{
    /// <summary>
    /// 启动工作流请求
    /// </summary>
    [Serializable]
    public sealed class RunWorkflowRequest
    {
        /// <summary>
        /// 包Id
        /// </summary>
        public string? PackageId { get; set; }

        /// <summary>
        /// 版本
        /// </summary>
        public string? Version { get; set; }

        /// <summary>
        /// 启动用户
        /// </summary>
        public string? UserName { get; set; }

        /// <summary>
        /// 参数
        /// </summary>
        public List<ArgumentItem>? Arguments { get; set; }
    }
}
