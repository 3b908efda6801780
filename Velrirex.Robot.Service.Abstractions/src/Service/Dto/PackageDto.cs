/*
 * Describes a package and its declared arguments. PackageDto holds identity, file bytes, upload
 * time, parameters as a JSON string and the run-as-admin choice; ArgumentDto describes one
 * argument's name, type, direction and default.
 */
using Velrirex.Robot.Common.Enums;
using System;
using System.Collections.Generic;

namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class PackageDto
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// The whole package file, held in memory as a byte array.
        /// </summary>
        public byte[] File { get; set; }
        public DateTime UploadTime { get; set; }

        /// <summary>
        /// json string
        /// </summary>
        public string Parameters { get; set; }
        public string PublishUser { get; set; }

        public string ReleaseLog { get; set; }
        /// <summary>
        /// Nullable, so it can be unset as well as true or false.
        /// </summary>
        public bool? IsRunAsAdmin { get; set; }
        public List<ArgumentDto> Arguments { get; set; }

        public PackageType Type { get; set; }
    }

    public class ArgumentDto
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public Direction Direction { get; set; }

        public string Default { get; set; }

        public bool IgnoreValueSupportCheck { get; set; }
    }
}
