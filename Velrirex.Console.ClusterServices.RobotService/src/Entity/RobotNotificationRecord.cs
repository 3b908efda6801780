/*
 * Logs one notification of a given type about a robot, with its creation time and the company and
 * department it belongs to.
 */
using Velrirex.Console.ClusterServices.RobotService.Enums;
using System;

namespace Velrirex.Console.ClusterServices.RobotService.Entity
{
    public class RobotNotificationRecord
    {
        /// <summary>
        /// A new random id is assigned at construction, so callers need not set one.
        /// </summary>
        public Guid Id { get; set; } = Guid.NewGuid();
        public RobotNotificationType Type { get; set; }
        public Guid RobotId { get; set; }
        public RobotEntity Robot { get; set; }
        public DateTimeOffset CreateAt { get; set; }
        public Guid CompanyId { get; set; }
        public Guid DepartmentId { get; set; }
    }
}
