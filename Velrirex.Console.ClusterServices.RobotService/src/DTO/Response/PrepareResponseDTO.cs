using Velrirex.Console.ClusterServices.RobotService.Enums;
using System;

namespace Velrirex.Console.ClusterServices.RobotService.DTO.Response
{
    /// <summary>
    /// The response from prepared api.
    /// </summary>
    public class PrepareResponseDTO
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance is prepared.
        /// </summary>
        public bool IsPrepared { get; set; }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the failed code.
        /// </summary>
        public RobotAllocationErrorCode? FailedCode { get; set; }
    }
}
