/*
 * Adds a message id to the pause request, required as non-nullable.
 */
using System;

namespace Velrirex.Console.ClusterServices.RobotService.DTO.Request
{
    public class PauseRunInstanceSyncRequestDTO : PauseRunInstanceRequestDTO
    {
        public Guid MessageId { get; set; }
    }
}
