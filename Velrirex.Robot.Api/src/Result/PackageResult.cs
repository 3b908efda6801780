/*
 * Plain data shapes for package query replies: PackageResult holds a package's id, name and last
 * change time, and PackageVersionResult holds one published version with its description,
 * publisher, creation and upload times and argument list.
 */
using Velrirex.Robot.Service.Abstractions.Controller.Api.Dto;
using System.Collections.Generic;

namespace Velrirex.Robot.Api.Result
{
    public sealed class PackageResult
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public DateTime LastModificationTime { get; set; }
    }

    public sealed class PackageVersionResult
    {
        public string Id { get; set; }

        public string PackageId { get; set; }

        public string Name { get; set; }

        public string Version { get; set; }

        public string Description { get; set; }

        public string PublishUser { get; set; }

        public DateTime CreationTime { get; set; }

        public DateTime UploadTime { get; set; }

        public List<ArgumentItem> Arguments { get; set; }
    }
}
