/*
 * Web upload channel tied to a company and department, with its creation time. Of the properties
 * declared here, only CreatedAt, CompanyId and DepartmentId are mapped. The storage channel, the
 * multipart flag, the latest version and the multipart upload links are NotMapped and live only on
 * the in-memory object.
 */
using Velrirex.Console.ClusterServices.StorageService;
using Velrirex.Console.Framework.Entities;
using Velrirex.Console.Framework.ValueObjects;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velrirex.Console.ClusterServices.PackageService
{
    public class WebUploadingChannelEntity : BaseEntity<Guid>
    {
        public WebUploadingChannelEntity()
        {
            // Each new channel gets its own Guid id at construction.
            Id = Guid.NewGuid();
        }

        /// <summary>
        /// 上传通道
        /// </summary>
        [NotMapped]
        public StorageUploadingChannel Channel { get; set; }

        public DateTimeOffset CreatedAt { get; set; }

        public Guid CompanyId { get; set; }

        public Guid DepartmentId { get; set; }

        /// <summary>
        /// 是否通过分块上传文件
        /// </summary>
        [NotMapped]
        public bool Multiparts { get; set; }

        /// <summary>
        /// 上传包的流程包的最新版本
        /// </summary>
        [NotMapped]
        public string LastVersion { get; set; }

        /// <summary>
        /// 分块上传的SaS链接
        /// </summary>
        [NotMapped]
        public IEnumerable<MultiUploadSasUriItem> MultiUploadUri { get; set; }
    }
}
