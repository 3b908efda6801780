using Velrirex.Console.ClusterServices.RobotService.Enums;

namespace Velrirex.Console.ClusterServices.RobotService.DTO.Response
{
    /// <summary>
    /// The api get status response dto.
    /// </summary>
    public class GetRobotStatusResponseDTO
    {
        /// <summary>
        /// Gets or sets the managed status.
        /// </summary>
        /// <value>The managed status.</value>
        public RobotManagedStatus ManagedStatus { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>The status.</value>
        public RobotStatus Status { get; set; }

        /// <summary>
        /// Gets or sets the maintain status.
        /// </summary>
        /// <value>The maintain status.</value>
        public RobotMaintainStatus MaintainStatus { get; set; }
    }
}
