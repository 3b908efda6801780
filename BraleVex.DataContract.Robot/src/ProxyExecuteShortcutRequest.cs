namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// 执行快捷方式请求
    /// </summary>
    public class ProxyExecuteShortcutRequest
    {
        /// <summary>
        /// 快捷方式Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 请求来源的会话ID
        /// </summary>
        /// <remarks>用来指定如果目标会话比监视器低，临时打开的console在请求来源会话所在桌面</remarks>
        public uint PipSessionId { get; set; }

        /// <summary>
        /// 指定要执行的会话（不指定则在pip会话）
        /// </summary>
        public uint? TargetSessionId { get; set; }
    }
}
