namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// 作业暂停请求
    /// </summary>
    public class ProxyNoticeJobPauseRequest
    {
        /// <summary>
        /// 作业ID
        /// </summary>
        public string JobId { get; set; }
    }

    /// <summary>
    /// 作业暂停后恢复请求
    /// </summary>
    public class ProxyNoticeJobPauseResume
    {
        /// <summary>
        /// 作业ID
        /// </summary>
        public string JobId { get; set; }
    }
}
