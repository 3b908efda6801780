/*
 * Describes a stored local package with its metadata and run settings, plus a separate
 * LocalPackageFile that holds the bytes. The argument list is parsed on demand from the Parameters
 * JSON according to the package Type.
 */
using Velrirex.Robot.Common.Enums;
using Velrirex.Robot.Workflow.Package;
using System;
using System.Collections.Generic;

namespace Velrirex.Robot.Service.Abstractions.Entity
{
    public class LocalPackage
    {
        /// <summary>
        /// A new GUID string by default, so each instance gets its own id unless one is assigned.
        /// </summary>
        public string Id { get; set; } = System.Guid.NewGuid().ToString();

        public string Name { get; set; }

        public string Version { get; set; }

        public string Description { get; set; }

        [Obsolete("不应再使用，需要改为使用FileInfo字段")]
        public byte[] File { get; set; }

        public LocalPackageFile FileInfo { get; set; }

        public DateTime? UploadTime { get; set; }

        public string Parameters { get; set; }

        public string PublishUser { get; set; }

        public string ReleaseLog { get; set; }

        [Obsolete("use IsRunAsAdminV2 instead")]
        public bool IsRunAsAdmin { get; set; }
        public bool? IsRunAsAdminV2 { get; set; }

        public List<ArgumentsItem> Arguments
        {
            get
            {
                // Parsed again on every read and has no setter, so change Parameters to change it.
                // Blank Parameters give an empty list. Type is read here, so set it first.
                if (!String.IsNullOrWhiteSpace(this.Parameters))
                {
                    return ArgumentsDefinition.FromJson(this.Type, this.Parameters);
                }
                return new List<ArgumentsItem>();
            }
        }

        public PackageType Type { get; set; }
    }

    public class LocalPackageFile
    {
        public string Id { get; set; } = System.Guid.NewGuid().ToString();

        public string LocalPackageId { get; set; }

        public LocalPackage LocalPackage { get; set; }

        public long FileSize { get; set; }
        public byte[] FileData { get; set; }
    }
}
