using Velrirex.Console.ClusterServices.RobotService.Enums;
using System;

namespace Velrirex.Console.ClusterServices.RobotService.Entity
{
    /// <summary>
    /// One sharing grant of a robot. ShareTo names the target, and Type says which kind of target
    /// it is.
    /// </summary>
    public class ShareScope
    {
        /// <summary>
        /// Gets or sets the identifier, which is also the id of user/user group.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets the robot.
        /// </summary>
        public RobotEntity Robot { get; set; }

        /// <summary>
        /// Gets or sets the identifier of robot in which the data is stored.
        /// </summary>
        public Guid RobotId { get; set; }

        /// <summary>
        /// Id of the user or user group the robot is shared with. Read it together with Type.
        /// </summary>
        public Guid ShareTo { get; set; }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        public ShareScopeType Type { get; set; }
    }
}
