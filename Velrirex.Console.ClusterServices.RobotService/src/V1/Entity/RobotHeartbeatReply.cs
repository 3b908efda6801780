/*
 * Answers a robot heartbeat with the robot's name, resource group, tenant, SKU, management status,
 * and the interval to report at in ReportIntervalSeconds.
 */
using System;

namespace Velrirex.Console.ClusterServices.RobotService.V1.Entity
{
    public class RobotHeartbeatReply
    {
        public string RobotName { get; set; }
        public Guid ResourceGroupId { get; set; }
        public Guid TenantId { get; set; }
        public int ReportIntervalSeconds { get; set; }
        public string ServerSku { get; set; }
        public RobotManagedStatus ConsoleManagement { get; set; }
    }
}
