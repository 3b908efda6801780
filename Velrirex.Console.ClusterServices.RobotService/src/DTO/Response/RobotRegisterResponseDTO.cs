using Velrirex.Console.ClusterServices.RobotService.Enums;
using System;

namespace Velrirex.Console.ClusterServices.RobotService.DTO.Response
{
    /// <summary>
    /// The register response dto.
    /// </summary>
    public class RobotRegisterResponseDTO
    {
        /// <summary>
        /// Gets a value indicating whether this instance is success.
        /// </summary>
        public bool Success => !ErrorCode.HasValue;

        /// <summary>
        /// Gets or sets the error code.
        /// </summary>
        /// <value>
        /// The error code.
        /// </value>
        public RobotHubExceptionCode? ErrorCode { get; set; }

        /// <summary>
        /// Gets or sets the sku.
        /// </summary>
        /// <value>The sku.</value>
        public string Sku { get; set; }

        /// <summary>
        /// Gets or sets the license status.
        /// </summary>
        /// <value>The license status.</value>
        public string LicenseStatus { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the department id.
        /// </summary>
        /// <value>The department id.</value>
        public Guid DepartmentId { get; set; }

        /// <summary>
        /// Company the registered robot belongs to. Success is true exactly when ErrorCode is null,
        /// so setting any error code, even a zero-valued one, makes the result a failure.
        /// </summary>
        public Guid CompanyId { get; set; }

        /// <summary>
        /// Gets or sets the max message size.
        /// </summary>
        /// <value>The max message size.</value>
        public int? MaxMessageSize { get; set; }

        /// <summary>
        /// Gets or sets the robot protocol version
        /// </summary>
        public string ApiVersion { get; set; }
    }
}
