/*
 * Carries a list of user names, which is null when omitted.
 */
using System.Collections.Generic;

namespace Velrirex.Console.ClusterServices.RobotService.V1.DTO.Request
{
    public class ReportUserRequestDTO
    {
        public List<string> UserNames { get; set; }
    }
}
