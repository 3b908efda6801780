/*
 * Describes a page request for robots: continuation keys from the previous page, a page size
 * defaulting to 20, and the scope to search.
 */
using System.ComponentModel;
using Velrirex.Console.ClusterServices.RobotService.V1.Entity;

namespace Velrirex.Console.ClusterServices.RobotService.V1.DTO.Request
{
    public class QueryRobotRequestDTO
    {
        [Description("last partition key")]
        public string LastPartitionKey { get; set; }
        [Description("last row key")]
        public string LastRowKey { get; set; }
        [Description("number of records to retrieve, default 20")]
        public int Limit { get; set; } = 20;

        /// <summary>
        /// Scope has no initializer, so it takes the enum's zero value when omitted.
        /// </summary>
        [Description("robot scope, ResourceGroup|Tenant, default: ResourceGroup")]
        public RobotScope Scope { get; set; }
    }
}
