namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// Request for listing console packages, optionally filtered by a search keyword.
    /// </summary>
    public class GetConsolePackagesRequest
    {
        /// <summary>
        /// 搜索关键词
        /// </summary>
        public string SearchKey { get; set; }
    }
}
