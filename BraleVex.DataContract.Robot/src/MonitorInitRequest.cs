namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// Monitor初始化请求参数
    /// </summary>
    public class MonitorInitRequest
    {
        /// <summary>
        /// 调用者（是否提权(false-只需要获取修改一般权限配置的权限)）
        /// </summary>
        public bool IsAdmin { get; set; }
    }
}
