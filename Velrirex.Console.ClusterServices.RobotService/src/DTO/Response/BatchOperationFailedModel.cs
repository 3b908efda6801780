/*
 * Describes one failed item in a batch result, as listed in BaseBatchResponseDTO.FailedList; it
 * can be built empty or filled from a robot entity.
 */
using Velrirex.Console.ClusterServices.RobotService.Entity;
using System;

namespace Velrirex.Console.ClusterServices.RobotService.DTO.Response
{
    public class BatchOperationFailedModel
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Message { get; set; }

        public DateTimeOffset? CreatedAt { get; set; }

        public BatchOperationFailedModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BatchOperationFailedModel"/> class.
        /// </summary>
        /// <param name="robot">The robot.</param>
        public BatchOperationFailedModel(RobotEntity robot)
        {
            // A null robot leaves both Id and Name null instead of throwing; neither constructor
            // sets Message or CreatedAt.
            this.Id = robot?.Id.ToString();
            this.Name = robot?.Name;
        }
    }
}
