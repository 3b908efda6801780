using Velrirex.Robot.Service.Abstractions.Dto;
using System;

namespace Velrirex.Robot.Api.Request
{
    /// <summary>
    /// 包版本请求
    /// </summary>
    [Serializable]
    public sealed class PackageVersionsRequest : BaseRequest
    {
        /// <summary>
        /// 包Id
        /// </summary>
        public string? PackageId { get; set; }
    }
}
