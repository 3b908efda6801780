using System.Collections.Generic;

namespace Velrirex.Console.ClusterServices.RobotService.DTO.Request
{
    /// <summary>
    /// User names reported by a robot. The list is replaced as a whole when set.
    /// </summary>
    public class ReportUserRequestDTO
    {
        /// <summary>
        /// Gets the robot user names.
        /// </summary>
        public List<string> UserNames { get; set; }
    }
}
