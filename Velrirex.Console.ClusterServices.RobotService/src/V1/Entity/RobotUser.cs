/*
 * Pairs a robot id with a list of user names for that robot.
 */
using System;
using System.Collections.Generic;

namespace Velrirex.Console.ClusterServices.RobotService.V1.Entity
{
    public class RobotUser
    {
        public Guid RobotId { get; set; }
        public List<string> UserNames { get; set; }
    }
}
