namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// 保存快捷方式的请求
    /// </summary>
    public class ProxySaveShortcutRequest
    {
        /// <summary>
        /// 快捷方式ID
        /// </summary>
        /// <remarks>为null则自动创建一个ID，否则修改对应ID</remarks>
        public string Id { get; set; }

        /// <summary>
        /// 快捷方式的名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 包ID
        /// </summary>
        public string PackageId { get; set; }
        /// <summary>
        /// 包名称
        /// </summary>
        public string PackageName { get; set; }
        /// <summary>
        /// 包版本ID
        /// </summary>
        public string PackageVersionId { get; set; }
        /// <summary>
        /// 包版本号
        /// </summary>
        public string PackageVersion { get; set; }
        /// <summary>
        /// 包来源
        /// </summary>
        public PackageSource PackageSource { get; set; }

        /// <summary>
        /// 作业运行选项
        /// </summary>
        public RunJobOptionDto RunOptions { get; set; }
    }
}
