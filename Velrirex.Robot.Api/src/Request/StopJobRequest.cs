namespace Velrirex.Robot.Api.Request
{
    /// <summary>
    /// 停止作业请求
    /// </summary>
    [Serializable]
    public sealed class StopJobRequest
    {
        /// <summary>
        /// 作业Id
        /// </summary>
        public string? JobId { get; set; }

        /// <summary>
        /// 请求用户
        /// </summary>
        public string? UserName { get; set; }
    }
}
