namespace Velrirex.Console.ClusterServices.RobotService.DTO.Response
{
    using System.Collections.Generic;

    /// <summary>
    /// Base batch response general dto.
    /// </summary>
    public class BaseBatchResponseDTO
    {
        /// <summary>
        /// Gets or sets the total.
        /// </summary>
        /// <value>The total.</value>
        public int Total { get; set; }

        /// <summary>
        /// Gets or sets the success count.
        /// </summary>
        /// <value>The success count.</value>
        public int SuccessCount { get; set; }

        /// <summary>
        /// Gets or sets the failure count.
        /// </summary>
        /// <value>The failure count.</value>
        public int FailureCount { get; set; }

        /// <summary>
        /// Gets or sets the missing count.
        /// </summary>
        /// <value>The missing count.</value>
        public int MissingCount { get; set; }

        /// <summary>
        /// Gets or sets the failed list.
        /// </summary>
        /// <value>The failed list.</value>
        public List<BatchOperationFailedModel> FailedList { get; set; }
    }
}
