namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    /// <summary>
    /// Result of a version check. NewVersion and ReleaseNote apply when HasNewVersion is true.
    /// </summary>
    public class CheckVersionDto
    {
        /// <summary>
        /// 版本更新标识
        /// </summary>
        public bool HasNewVersion { get; set; }

        /// <summary>
        /// 新版本号
        /// </summary>
        public string NewVersion { get; set; }

        /// <summary>
        /// 版本发布文档
        /// </summary>
        public string ReleaseNote { get; set; }

        /// <summary>
        /// 其它描述文本 
        /// </summary>
        public string OtherInfo { get; set; }
    }
}
