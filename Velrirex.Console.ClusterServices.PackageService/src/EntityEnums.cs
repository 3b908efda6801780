namespace Velrirex.Console.ClusterServices.PackageService
{
    /// <summary>
    /// 拥有者类型
    /// </summary>
    public enum OwnerType
    {
        Self = 0,
        Admin = 1,
    }

    /// <summary>
    /// 技术包状态
    /// </summary>
    public enum PackageVersionStatusDTO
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

    /// <summary>
    /// 技术包状态
    /// </summary>
    public enum PackageVersionEntityStatus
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

    /// <summary>
    /// Only Out and InOut receive values in AssignOutputArgumentsValues.
    /// </summary>
    public enum PackageVersionArgumentDirection
    {
        /// <summary>
        /// 输入
        /// </summary>
        In = 0,

        /// <summary>
        /// 输出
        /// </summary>
        Out = 1,

        /// <summary>
        /// 输入输出
        /// </summary>
        InOut = 2,

        /// <summary>
        /// 属性
        /// </summary>
        Property = 3,

        /// <summary>
        /// 输入 (same value as In)
        /// </summary>
        Input = In,
    }

    /// <summary>
    /// 流程包审批的状态
    /// </summary>
    public enum PackageVersionAuditStatus
    {
        /// <summary>
        /// 刚创建流程包版本（更新文件和描述后，状态立即修改为已创建）
        /// </summary>
        Created = 0,
        /// <summary>
        /// 发起版本审批后的状态
        /// </summary>
        Approving = 1,
        /// <summary>
        /// 流程包版本审批通过后的状态
        /// </summary>
        Approved = 2,
        /// <summary>
        /// 流程包版本审批失败的状态
        /// </summary>
        Denied = 3,
        /// <summary>
        /// 流程包版本发布后的状态
        /// </summary>
        Published = 4,
        /// <summary>
        /// 取消流程包版本发布后的状态
        /// </summary>
        Unpublished = 5,
        /// <summary>
        /// 取消审批流程后的状态
        /// </summary>
        Withdrawn = 6
    }
}
