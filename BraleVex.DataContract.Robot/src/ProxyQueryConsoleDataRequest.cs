using System.Collections.Generic;

namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// 查询控制台数据的响应
    /// </summary>
    public class ProxyQueryConsoleDataDto
    {
        /// <summary>
        /// 查询数据的结果
        /// </summary>
        public string JsonData { get; set; }
    }

    /// <summary>
    /// 查询控制台数据的请求
    /// </summary>
    public class ProxyQueryConsoleDataRequest
    {
        /// <summary>
        /// 查询数据类型
        /// </summary>
        public string DataType { get; set; }

        /// <summary>
        /// 查询数据页码
        /// </summary>
        public int PageIndex { get; set; }

        /// <summary>
        /// 查询数据每页条数
        /// </summary>
        public int PageSize { get; set; }

        /// <summary>
        /// 扩展字符串表
        /// </summary>
        public Dictionary<string,string> Properties { get; set; }

        /// <summary>
        /// 会话ID
        /// </summary>
        public string SessionId { get; set; }
    }
}
