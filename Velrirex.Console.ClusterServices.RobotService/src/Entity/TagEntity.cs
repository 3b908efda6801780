using System;
using System.Collections.Generic;

namespace Velrirex.Console.ClusterServices.RobotService.Entity
{
    /// <summary>
    /// Tag entity.
    /// </summary>
    public class TagEntity
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets the robot tags.
        /// </summary>
        public virtual List<RobotTag> RobotTags { get; set; }

        /// <summary>
        /// Gets or sets the company identifier.
        /// </summary>
        public Guid CompanyId { get; set; }

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        public Guid Id { get; set; } = Guid.NewGuid();
    }
}
