namespace Velrirex.Console.ClusterServices.RobotService.DTO.Request
{
    /// <summary>
    /// The request dto of batch upgrade robot api.
    /// </summary>
    public class BatchUpdateServerSkuRequestDTO : BaseBatchRequestDTO
    {
        /// <summary>
        /// Gets or sets the server sku.
        /// </summary>
        public string ServerSku { get; set; }
    }
}
