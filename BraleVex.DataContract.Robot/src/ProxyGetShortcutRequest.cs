namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// 查询快捷方式的请求
    /// </summary>
    public class ProxyGetShortcutRequest
    {
        /// <summary>
        /// 快捷方式ID
        /// </summary>
        public string Id { get; set; }
    }
}
