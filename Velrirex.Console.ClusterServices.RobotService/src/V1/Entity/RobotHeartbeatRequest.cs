/*
 * Carries what a robot reports in a heartbeat: its current run instance if any, whether it just
 * started, its version, SKU and management status.
 */
using System;

namespace Velrirex.Console.ClusterServices.RobotService.V1.Entity
{
    public class RobotHeartbeatRequest
    {
        /// <summary>
        /// Null when no run instance is reported.
        /// </summary>
        public Guid? RunInstanceId { get; set; }
        public bool IsJustStarted { get; set; }
        public string RobotVersion { get; set; }
        public string Sku { get; set; }
        public bool IsInteractiveRunInstance { get; set; }
        public RobotManagedStatus ManagedStatus { get; set; }
    }
}
