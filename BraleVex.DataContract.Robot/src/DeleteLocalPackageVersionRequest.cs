namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// 删除本地包版本请求
    /// </summary>
    public class DeleteLocalPackageVersionRequest
    {
        /// <summary>
        /// 包版本ID
        /// </summary>
        public string Id { get; set; }
    }
}
