/*
 * Returns the user names recorded for a robot; the list may be null if unset.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Velrirex.Console.ClusterServices.RobotService.Entity;

namespace Velrirex.Console.ClusterServices.RobotService.DTO.Response
{
    public class GetRobotUserResponseDTO
    {
        [Description("usernames")]
        public List<string> UserNames { get; set; }
    }
}
