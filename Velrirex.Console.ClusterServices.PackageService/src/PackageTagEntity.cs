using Velrirex.Console.Framework.Entities;
using System;
using System.ComponentModel.DataAnnotations;

namespace Velrirex.Console.ClusterServices.PackageService
{
    /// <summary>
    /// 标签
    /// </summary>
    public class PackageTagEntity : BaseEntity<Guid>
    {
        /// <summary>
        /// Join row between a package and a tag; the key is generated at construction.
        /// </summary>
        public PackageTagEntity()
        {
            Id = Guid.NewGuid();
        }

        /// <summary>
        /// 流程包
        /// </summary>
        public Guid PackageId { get; set; }

        /// <summary>
        ///  虚拟属性
        /// </summary>
        public virtual PackageEntity Package { get; set; }

        /// <summary>
        /// 标签
        /// </summary>
        public Guid TagId { get; set; }

        /// <summary>
        ///  虚拟属性
        /// </summary>
        public virtual TagEntity Tag { get; set; }
    }
}
