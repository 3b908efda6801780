/*
 * Two V1 records for uploading a package file ahead of time. The preloaded entry holds the upload
 * address, the headers to send with it and its creation time, scoped by tenant and resource group.
 * The result record reports the package and version ids, the name, the latest and current versions
 * and an ETag.
 */
using Velrirex.Console.DataAbstractions;
using System;
using System.Collections.Generic;

namespace Velrirex.Console.ClusterServices.PackageService.V1
{
    /// <summary>
    /// 预加载的版本文件（技术包）
    /// </summary>
    public class PreloadedVersionFileEntity : Entity<Guid>
    {
        /// <summary>
        /// 此预加载的技术包的上传地址
        /// </summary>
        public string UploadUri { get; set; }

        /// <summary>
        /// 上传时需要携带的头信息
        /// </summary>
        public Dictionary<string, string> Headers { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTimeOffset CreatedAt { get; set; }

        public Guid TenantId { get; set; }
        public Guid ResourceGroupId { get; set; }
    }

    /// <summary>
    /// 当完成上传此技术包后的返回信息
    /// </summary>
    public class PreloadedVersionFileResultEntity
    {
        public Guid PackageId { get; set; }

        public Guid PackageVersionId { get; set; }

        public string PackageName { get; set; }

        public string LastVersion { get; set; }

        /// <summary>
        /// 当前流程包的版本，技术包上传错误会返回空
        /// </summary>
        public string CurrentVersion { get; set; }

        public Guid TenantId { get; set; }

        public Guid ResourceGroupId { get; set; }

        /// <summary>
        /// Here the ETag is a plain string, unlike the byte-array timestamps on the database
        /// entities.
        /// </summary>
        public string ETag { get; set; }
    }
}
