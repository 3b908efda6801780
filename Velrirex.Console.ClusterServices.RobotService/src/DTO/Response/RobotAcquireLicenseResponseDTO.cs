namespace Velrirex.Console.ClusterServices.RobotService.DTO.Response
{
    /// <summary>
    /// The Response from checkout api.
    /// </summary>
    public class RobotAcquireLicenseResponseDTO
    {
        /// <summary>
        /// Gets a value indicating whether this instance is success.
        /// </summary>
        public bool IsSuccess => !this.ErrorCode.HasValue;

        /// <summary>
        /// Gets or sets the error code.
        /// </summary>
        public int? ErrorCode { get; set; }
    }
}
