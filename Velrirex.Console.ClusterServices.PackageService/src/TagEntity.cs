/*
 * Company-scoped tag with a name, linked to packages through the PackageTagEntity records in
 * PackageTags. Each new tag gets a fresh Guid id.
 */
using Velrirex.Console.Framework.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Velrirex.Console.ClusterServices.PackageService
{
    public class TagEntity : BaseEntity<Guid>
    {
        public TagEntity()
        {
            Id = Guid.NewGuid();
        }

        /// <summary>
        /// 名称
        /// </summary>
        [StringLength(255)]
        public string Name { get; set; }

        /// <summary>
        ///  虚拟属性
        /// </summary>
        public virtual List<PackageTagEntity> PackageTags { get; set; }

        public Guid CompanyId { get; set; }
    }
}
