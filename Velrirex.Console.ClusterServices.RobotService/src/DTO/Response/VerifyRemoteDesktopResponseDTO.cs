using System;

namespace Velrirex.Console.ClusterServices.RobotService.DTO.Response
{
    /// <summary>
    /// Result of a remote desktop check. When Succeed is false, ErrorMsg explains why, and the
    /// connection fields may be empty. UserPwd holds a password, so keep it out of logs.
    /// </summary>
    public class VerifyRemoteDesktopResponseDTO
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance is success.
        /// </summary>
        public bool Succeed { get; set; }

        /// <summary>
        /// Gets or sets the error Msg.
        /// </summary>
        public string ErrorMsg { get; set; }

        /// <summary>
        /// Gets or sets the robot id.
        /// </summary>
        public Guid RobotId { get; set; }

        /// <summary>
        /// Gets or sets the robot name.
        /// </summary>
        public string RobotName { get; set; }

        /// <summary>
        /// Gets or sets the machine name.
        /// </summary>
        public string MachineName { get; set; }

        /// <summary>
        /// Gets or sets the host name.
        /// </summary>
        public string HostName { get; set; }

        /// <summary>
        /// Gets or sets the port.
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// Gets or sets the username.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets the userpw.
        /// </summary>
        public string UserPwd { get; set; }

        /// <summary>
        /// Gets or sets the os version.
        /// </summary>
        public string OsVersion { get; set; }
    }
}
