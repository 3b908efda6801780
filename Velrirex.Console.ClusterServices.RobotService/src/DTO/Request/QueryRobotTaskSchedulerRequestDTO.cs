using System;

namespace Velrirex.Console.ClusterServices.RobotService.DTO.Request
{
    /// <summary>
    /// The request dto of getting next runs.
    /// </summary>
    public class QueryRobotTaskSchedulerRequestDTO
    {
        /// <summary>
        /// Page size used when the caller gives none.
        /// </summary>
        public const int DefaultPageSize = 20;

        /// <summary>
        /// Sets how many upcoming runs to return. It defaults to 20.
        /// </summary>
        public int PageSize { get; set; } = DefaultPageSize;

        /// <summary>
        /// Only runs after this time are returned. Null sets no lower bound.
        /// </summary>
        public DateTimeOffset? MinTime { get; set; }
    }
}
