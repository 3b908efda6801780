/*
 * Package version record with version text, status, description, argument list, download and
 * deployment counts, upload time, hash, run-as-admin flag, project type and uploaded file name. It
 * links to its package through PackageId and is scoped by company and department. Each new
 * instance gets a fresh Guid id, and FileExtension is derived from the uploaded file name.
 */
using Velrirex.Console.Framework.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;

namespace Velrirex.Console.ClusterServices.PackageService
{
    public class PackageVersionEntity : AuditingEntity<Guid>, ICompanyLevel, IDepartmentLevel, IConcurrentControl
    {
        public PackageVersionEntity()
        {
            this.Id = Guid.NewGuid();
        }

        /// <summary>
        /// 流程包ID (关联KEY）
        /// </summary>
        public Guid PackageId { get; set; }

        /// <summary>
        /// 版本
        /// </summary>
        [StringLength(64)]
        public string Version { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public PackageVersionEntityStatus Status { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        [StringLength(255)]
        public string Description { get; set; }

        /// <summary>
        /// 参数集合
        /// </summary>
        public IList<PackageVersionArgument> Arguments { get; set; }

        /// <summary>
        /// 总下载量
        /// </summary>
        public long TotalDownloads { get; set; }

        /// <summary>
        /// 上传时间
        /// </summary>
        public DateTimeOffset? UploadTime { get; set; }

        /// <summary>
        /// 部署数总量
        /// </summary>
        public int DeploymentCount { get; set; }

        #region ICompanyLevel
        public Guid CompanyId { get; set; }
        #endregion

        #region IDepartmentLevel
        public Guid DepartmentId { get; set; }
        #endregion

        #region IConcurrentControl
        /// <summary>
        /// The database generates this timestamp and compares it on update, so two concurrent edits
        /// of one version end in a conflict instead of a silent overwrite.
        /// </summary>
        [Timestamp]
        [ConcurrencyCheck]
        public byte[] ETag { get; set; }
        #endregion

        /// <summary>
        /// 流程包Markdown格式的详细说明
        /// </summary>
        public string FullDescription { get; set; }

        /// <summary>
        /// 部署包HashValue
        /// </summary>
        [StringLength(512)]
        public string HashValue { get; set; }

        /// <summary>
        /// 是否以管理员身份运行
        /// </summary>
        public bool? RunAsAdmin { get; set; }

        /// <summary>
        /// 项目类型
        /// </summary>
        public string ProjectType { get; set; }

        /// <summary>
        /// 上传时的文件名
        /// </summary>
        [StringLength(255)]
        public string UploadedFileName { get; set; }

        #region 文件扩展名
        public string FileExtension
        {
            get
            {
                // Path.GetExtension keeps the leading dot, so "flow.zip" gives ".zip". A name
                // without a dot gives an empty string, not the fallback. Only a null or blank name
                // yields ".dgs".
                if (!string.IsNullOrWhiteSpace(UploadedFileName))
                {
                    return Path.GetExtension(UploadedFileName);
                }
                return ".dgs";
            }
        }
        #endregion
    }
}
