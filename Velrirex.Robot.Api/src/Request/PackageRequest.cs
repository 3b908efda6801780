using Velrirex.Robot.Service.Abstractions.Dto;
using System;

#nullable enable
namespace Velrirex.Robot.Api.Request
{
    /// <summary>
    /// 包请求
    /// </summary>
    [Serializable]
    public sealed class PackageRequest : BaseRequest
    {
        /// <summary>
        /// 查询文本
        /// </summary>
        public string? QueryText { get; set; }
    }
}
