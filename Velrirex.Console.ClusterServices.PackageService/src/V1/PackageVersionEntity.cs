using Velrirex.Console.DataAbstractions;
using System;
using System.Collections.Generic;

namespace Velrirex.Console.ClusterServices.PackageService.V1
{
    /// <summary>
    /// V1 version record, scoped by TenantId and ResourceGroupId.
    /// </summary>
    public class PackageVersionEntity : Entity<Guid>
    {
        /// <summary>
        /// 流程包ID (关联KEY）
        /// </summary>
        public Guid PackageId { get; set; }

        /// <summary>
        /// 版本
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public PackageVersionStatusEntity Status { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 参数集合
        /// </summary>
        public IList<PackageVersionArgument> Arguments { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTimeOffset CreatedAt { get; set; }

        /// <summary>
        /// 最后修改时间
        /// 仅流程包版本发布后，才会记录该属性
        /// 包括取消发布、取消审核
        /// </summary>
        public DateTimeOffset? ModifiedAt { get; set; }

        /// <summary>
        /// 创建人ID
        /// </summary>
        public Guid CreatedBy { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        public string CreatedByName { get; set; }

        /// <summary>
        /// 最后修改人ID
        /// 仅流程包版本发布后，才会记录该属性
        /// 包括取消发布、取消审核
        /// </summary>
        public Guid? ModifiedBy { get; set; }

        /// <summary>
        /// 最后修改人
        /// </summary>
        public string ModifiedByName { get; set; }

        /// <summary>
        /// 总下载量
        /// </summary>
        public long TotalDownloads { get; set; }

        /// <summary>
        /// 上传时间
        /// </summary>
        public DateTimeOffset? UploadTime { get; set; }

        /// <summary>
        /// 被部署次数
        /// </summary>
        public int DeploymentCount { get; set; }

        /// <summary>
        /// Together with ResourceGroupId, forms the partition used by
        /// PackageVersionPagedQueryEntity.
        /// </summary>
        public Guid TenantId { get; set; }
        public Guid ResourceGroupId { get; set; }
    }
}
