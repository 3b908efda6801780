/*
 * Task-scheduler query with no MinTime by default and Limit starting at DefaultLimit, 20.
 */
using System;

namespace RobotServices.Sdk.Interface.DTO.Request
{
    public class QueryConsoleTaskSchedulerRequestDTO
    {
        public const int DefaultLimit = 20;

        public DateTimeOffset? MinTime { get; set; } = null;

        public int Limit { get; set; } = DefaultLimit;
    }
}
