/*
 * Pairs a robot id with a user id; both are Guid.Empty if unset.
 */
using System;

namespace Velrirex.Console.ClusterServices.RobotService.Models
{
    public class ImpersonateTokenModel
    {
        public Guid RobotId { get; set; }
        public Guid UserId { get; set; }
    }
}
