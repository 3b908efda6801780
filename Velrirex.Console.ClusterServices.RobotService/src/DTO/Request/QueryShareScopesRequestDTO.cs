using Velrirex.Console.ClusterServices.RobotService.Enums;
using System;

namespace Velrirex.Console.ClusterServices.RobotService.DTO.Request
{
    /// <summary>
    /// Filters share scopes by kind. Null returns every kind.
    /// </summary>
    public class QueryShareScopesRequestDTO
    {
        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        public ShareScopeType? Type { get; set; }
    }
}
