/*
 * Stores the outline of one package version's files, keyed by package id and version id, with one
 * root node tree for each file.
 */
using Velrirex.Console.Framework.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velrirex.Console.ClusterServices.PackageService
{
    /// <summary>
    /// 文件概述的实体
    /// </summary>
    public class PackageOutlineEntity : AuditingEntity<Guid>
    {
        public PackageOutlineEntity()
        {
            // Each new outline gets its own Guid id when it is constructed.
            this.Id = Guid.NewGuid();
        }

        public Guid PackageId { get; set; }

        public Guid VersionId { get; set; }

        public IList<PackageOutlineFile> OutlineFiles { get; set; }
    }
}
