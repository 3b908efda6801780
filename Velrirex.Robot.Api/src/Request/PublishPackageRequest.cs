using Velrirex.Robot.Service.Abstractions.Controller.Api.Dto;
using System.Collections.Generic;

namespace Velrirex.Robot.Api.Request
{
    /// <summary>
    /// 发布包请求
    /// </summary>
    [Serializable]
    public sealed class PublishPackageRequest
    {
        /// <summary>
        /// 发布Id
        /// </summary>
        public string? Id { get; set; }

        /// <summary>
        /// 包名称
        /// </summary>
        public string? Name { get; set; }

        /// <summary>
        /// 版本
        /// </summary>
        public string? Version { get; set; }

        /// <summary>
        /// 文件流
        /// </summary>
        public byte[]? FileStream { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string? Description { get; set; }

        /// <summary>
        /// 参数
        /// </summary>
        public List<ArgumentItem>? Arguments { get; set; }

        /// <summary>
        /// 发布用户
        /// </summary>
        public string? PublishUser { get; set; }

        /// <summary>
        /// 发布日志
        /// </summary>
        public string? ReleaseLog { get; set; }

        /// <summary>
        /// 文件名称
        /// </summary>
        public string? FileName { get; set; }
    }
}
