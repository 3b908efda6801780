using System.Collections.Generic;

namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// Result of a console operation; the meaning of JsonData depends on the operation type that
    /// was sent.
    /// </summary>
    public class ProxyConsoleOperationDto
    {

        /// <summary>
        /// 要发送的数据（Json格式，不同的指令对应不同的数据）
        /// </summary>
        public string JsonData { get; set; }
    }

    /// <summary>
    /// Generic console operation; OperationData is interpreted according to OperationType.
    /// </summary>
    public class ProxyConsoleOperationRequest
    {
        /// <summary>
        /// 操作类型,每个类型具体说明请查看备注（数据字典）
        /// </summary>
        public string OperationType { get; set; }

        /// <summary>
        /// 操作数据
        /// </summary>
        public string OperationData { get; set; }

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
