using System;

namespace Velrirex.Console.ClusterServices.RobotService.DTO.Request
{
    /// <summary>
    /// The request dto of batch upgrade robot api.
    /// </summary>
    public class BatchUpgradeRequestDTO : BaseBatchRequestDTO
    {
        /// <summary>
        /// Gets or sets the upgrade time.
        /// </summary>
        /// <value>The upgrade time.</value>
        public DateTimeOffset? UpgradeTime { get; set; }

        /// <summary>
        /// Gets or sets the mode.
        /// </summary>
        /// <value>The mode.</value>
        public UpgradeRobotRequestDTO.UpgradeMode Mode { get; set; }
    }
}
