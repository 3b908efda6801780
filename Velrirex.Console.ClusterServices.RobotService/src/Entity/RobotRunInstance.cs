using System;

namespace Velrirex.Console.ClusterServices.RobotService.Entity
{
    /// <summary>
    /// Links a robot to one run instance. Id is the record's own key, while RunInstanceId refers to
    /// the run; CreatedAt stays null until something sets it.
    /// </summary>
    public class RobotRunInstance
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
        /// Gets or sets the run instance identifier.
        /// </summary>
        public Guid RunInstanceId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is canceling.
        /// </summary>
        public bool IsCanceling { get; set; }

        /// <summary>
        /// Gets or sets the created at.
        /// </summary>
        public DateTimeOffset? CreatedAt { get; set; }
    }
}
