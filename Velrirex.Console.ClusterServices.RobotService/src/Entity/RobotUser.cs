using System;
using System.Collections.Generic;

namespace Velrirex.Console.ClusterServices.RobotService.Entity
{
    /// <summary>
    /// Holds the user names reported for one robot. UserNames has no initializer, so it is null
    /// until assigned.
    /// </summary>
    public class RobotUser
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the robot identifier.
        /// </summary>
        public Guid RobotId { get; set; }

        /// <summary>
        /// Gets the robot user names.
        /// </summary>
        public List<string> UserNames { get; set; }
    }
}
