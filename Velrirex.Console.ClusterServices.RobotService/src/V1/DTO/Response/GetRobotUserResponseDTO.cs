/*
 * Returns a list of user names, which is null when not set.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Velrirex.Console.ClusterServices.RobotService.V1.DTO.Response
{
    public class GetRobotUserResponseDTO
    {
        [Description("usernames")]
        public List<string> UserNames { get; set; }
    }
}
