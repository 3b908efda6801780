/*
 * Package record with name, short and Markdown descriptions, icon path, the most recent version's
 * text and id, tags and department shares. Each record is scoped by company and department. Each
 * new instance gets a fresh Guid id in its constructor, and the byte-array ETag serves as its
 * concurrency token.
 */
using Velrirex.Console.Framework.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Velrirex.Console.ClusterServices.PackageService
{
    public class PackageEntity : AuditingEntity<Guid>, ICompanyLevel, IDepartmentLevel, IConcurrentControl
    {
        public PackageEntity()
        {
            // The key exists before the entity is first saved; a value loaded from the database
            // replaces it.
            this.Id = Guid.NewGuid();
        }

        [StringLength(255)]
        public string Name { get; set; }

        [StringLength(255)]
        public string Description { get; set; }

        [StringLength(64)]
        public string LastVersion { get; set; }

        public Guid? LastVersionId { get; set; }

        public bool IsInitial { get; set; }

        /// <summary>
        /// PackageTags starts as an empty list, so tags can be added without a null check. Shares
        /// has no initializer and can be null.
        /// </summary>
        public virtual List<PackageTagEntity> PackageTags { get; set; } = new List<PackageTagEntity>();

        #region ICompanyLevel
        public Guid CompanyId { get; set; }
        #endregion

        #region IDepartmentLevel
        public Guid DepartmentId { get; set; }
        #endregion

        #region IConcurrentControl
        /// <summary>
        /// Timestamp plus ConcurrencyCheck makes the database generate ETag and compare it on
        /// update, so a write based on a stale row is reported as a concurrency conflict instead of
        /// overwriting.
        /// </summary>
        [Timestamp]
        [ConcurrencyCheck]
        public byte[] ETag { get; set; }
        #endregion

        /// <summary>
        /// 流程包图标路径
        /// </summary>
        [StringLength(1024)]
        public string IconUrl { get; set; }

        /// <summary>
        /// 流程包Markdown格式的详细说明
        /// </summary>
        public string FullDescription { get; set; }

        /// <summary>
        /// 已分享的流程包列表
        /// </summary>
        public virtual List<SharePackageEntity> Shares { get; set; }
    }
}
