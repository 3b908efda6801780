using System;

namespace Velrirex.Console.ClusterServices.RobotService.DTO.Request
{
    /// <summary>
    /// The prepare to execution request dto.
    /// </summary>
    public class PrepareToExecuteRequestDTO
    {
        /// <summary>
        /// Gets or sets the job identifier.
        /// </summary>
        public Guid JobId { get; set; }
    }
}
