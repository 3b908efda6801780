namespace Velrirex.Console.ClusterServices.RobotService.DTO.Request
{
    /// <summary>
    /// The get robot request dto.
    /// </summary>
    public class InternalGetRobotRequestDTO
    {
        /// <summary>
        /// Gets or sets a value indicating whether [include license status].
        /// </summary>
        /// <value><c>true</c> if [include license status]; otherwise, <c>false</c>.</value>
        public bool IncludeLicenseStatus { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [include tags].
        /// </summary>
        /// <value><c>true</c> if [include tags]; otherwise, <c>false</c>.</value>
        public bool IncludeTags { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [include connection string].
        /// </summary>
        /// <value><c>true</c> if [include connection string]; otherwise, <c>false</c>.</value>
        public bool IncludeConnectionString { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [include ClientInfos].
        /// </summary>
        /// <value><c>true</c> if [include ClientInfos]; otherwise, <c>false</c>.</value>
        public bool IncludeClientInfos { get; set; }
    }
}
