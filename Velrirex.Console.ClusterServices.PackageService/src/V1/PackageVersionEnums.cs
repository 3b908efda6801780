namespace Velrirex.Console.ClusterServices.PackageService.V1
{
    /// <summary>
    /// Direction values match the non-V1 enum numerically.
    /// </summary>
    public enum PackageVersionArgumentDirection
    {
        In = 0,
        Out = 1,
        InOut = 2,
        Property = 3,
    }

    /// <summary>
    /// Numerically equal to PackageVersionEntityStatus.
    /// </summary>
    public enum PackageVersionStatusEntity
    {
        /// <summary>
        /// 待上传
        /// </summary>
        ToBeUploaded = 0,

        /// <summary>
        /// 在验证
        /// </summary>
        Validating = 1,

        /// <summary>
        /// 已失效
        /// </summary>
        Invalid = 2,

        /// <summary>
        /// 就绪，需要删除策略清除该部分数据
        /// </summary>
        Ready = 3,

        /// <summary>
        /// 已删除，需要删除策略清除该部分数据
        /// </summary>
        Deleted = 4,
    }
}
