/*
 * Request body naming one run instance to pause; the id may be null.
 */
using System;

namespace Velrirex.Console.ClusterServices.RobotService.DTO.Request
{
    public class PauseRunInstanceRequestDTO
    {
        public Guid? RunInstanceId { get; set; }
    }
}
