using System;

namespace Velrirex.Console.ClusterServices.RobotService.DTO
{
    /// <summary>
    /// A task schedule held on the robot itself. RobotTaskSchedulerId is a string id that the robot
    /// assigns, not a Guid. NextFileTime holds the next fire time.
    /// </summary>
    public class RobotLocalTaskSchedulerDTO
    {
        /// <summary>
        /// Gets or sets the robot identifier.
        /// </summary>
        public Guid RobotId { get; set; }

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        public string RobotTaskSchedulerId { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the name of the package.
        /// </summary>
        public string PackageName { get; set; }

        /// <summary>
        /// Gets or sets the time of the next fire.
        /// </summary>
        public DateTimeOffset NextFileTime { get; set; }
    }
}
