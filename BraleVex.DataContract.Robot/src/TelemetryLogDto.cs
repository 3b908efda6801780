using System.Collections.Generic;

namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// Telemetry entry; Data is a free-form key/value map tagged with the client that sent it.
    /// </summary>
    [System.Serializable]
    public class TelemetryLogDto
    {
        /// <summary>
        /// 客户端类型
        /// </summary>
        public ClientTypes Type { get; set; }

        /// <summary>
        /// 数据
        /// </summary>
        public Dictionary<string, string> Data { get; set; }

        /// <summary>
        /// 客户端类型
        /// </summary>
        public enum ClientTypes
        {
            /// <summary>
            /// 0 marks an unset type; Executor is 1 and Monitor is 2 by implicit numbering.
            /// </summary>
            None = 0,
            /// <summary>
            /// 执行器
            /// </summary>
            Executor,

            /// <summary>
            /// 监视器
            /// </summary>
            Monitor
        }
    }
}
