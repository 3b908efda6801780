using System;

namespace Velrirex.Console.ClusterServices.PackageService
{
    /// <summary>
    /// 自定义部门与流程包的中间实体类
    /// </summary>
    public class SharePackageEntity
    {
        /// <summary>
        /// Id is not set here, unlike the other entities, so whoever creates a share must assign
        /// it.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// 流程包
        /// </summary>
        public Guid PackageId { get; set; }

        /// <summary>
        ///  虚拟属性
        /// </summary>
        public virtual PackageEntity Package { get; set; }

        /// <summary>
        /// 要分享给的本企业内部部门
        /// </summary>
        public Guid ToDepartmentId { get; set; }
    }
}
