namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// 超时设置
    /// </summary>
    public class TimeoutSettingDto
    {
        /// <summary>
        /// 超时时长
        /// </summary>
        public int TotalSpan { get; set; }

        /// <summary>
        /// 时长单位
        /// </summary>
        public Type SpanType { get; set; }

        /// <summary>
        /// 时长单位类型
        /// </summary>
        public enum Type
        {
            /// <summary>
            /// 秒
            /// </summary>
            Second = 0,
            /// <summary>
            /// 分钟
            /// </summary>
            Minute = 1,
            /// <summary>
            /// 小时
            /// </summary>
            Hour = 2,
        }
    }
}
