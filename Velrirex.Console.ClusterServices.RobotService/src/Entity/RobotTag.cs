using System;

namespace Velrirex.Console.ClusterServices.RobotService.Entity
{
    /// <summary>
    /// Join row between a robot and a tag. The id pairs and the navigation properties describe the
    /// same link, so they must name the same robot and tag.
    /// </summary>
    public class RobotTag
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
        /// Gets or sets the robot.
        /// </summary>
        public RobotEntity Robot { get; set; }

        /// <summary>
        /// Gets or sets the tag identifier.
        /// </summary>
        public Guid TagId { get; set; }

        /// <summary>
        /// Gets or sets the tag.
        /// </summary>
        public TagEntity Tag { get; set; }
    }
}
