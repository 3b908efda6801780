namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// Request for the versions of one console package.
    /// </summary>
    public class GetConsolePackageVersionsRequest
    {
        /// <summary>
        /// 包ID
        /// </summary>
        public string Id { get; set; }
    }
}
