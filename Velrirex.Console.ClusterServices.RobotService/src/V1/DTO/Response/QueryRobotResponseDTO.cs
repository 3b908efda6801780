/*
 * Holds one page of robots in Data and the link to the next page in NextPage.
 */
using System.Collections.Generic;
using Velrirex.Console.DataAbstractions;

namespace Velrirex.Console.ClusterServices.RobotService.V1.DTO.Response
{
    public class QueryRobotResponseDTO
    {
        public IList<RobotDTO> Data { get; set; }
        public NextPageLinkDTO NextPage { get; set; }
    }
}
