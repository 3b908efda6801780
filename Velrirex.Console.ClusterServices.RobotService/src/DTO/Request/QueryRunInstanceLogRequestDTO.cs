/*
 * Query settings for the logs of one run instance: a count, log type and levels, plus a partition
 * key and last row key to resume from.
 */
using System;
using System.Collections.Generic;

namespace Velrirex.Console.ClusterServices.RobotService.DTO.Request
{
    public class QueryRunInstanceLogRequestDTO
    {
        public long Count { get; set; }

        public Guid RunInstanceId { get; set; }

        public string LogType { get; set; }

        public List<string> LogLevels { get; set; }

        public string PartitionKey { get; set; }

        public string LastRowKey { get; set; }
    }
}
