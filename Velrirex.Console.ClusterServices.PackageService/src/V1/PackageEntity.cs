/*
 * V1 package summary on a CoreEntity base: the latest version's text and nullable id, a download
 * total and an initial flag.
 */
using Velrirex.Console.DataAbstractions;
using System;

namespace Velrirex.Console.ClusterServices.PackageService.V1
{
    public class PackageEntity : CoreEntity<Guid>
    {
        public string LastVersion { get; set; }

        public Guid? LastVersionId { get; set; }

        public long TotalDownloads { get; set; }

        public bool IsInitial { get; set; }
    }
}
