/*
 * Groups the data of one package version file: project type, package name, arguments, outline
 * files, an icon stream and an optional run-as-admin flag.
 */
using System.Collections.Generic;
using System.IO;

namespace Velrirex.Console.ClusterServices.PackageService.V1
{
    public class PackageVersionFileEntity
    {
        public string ProjectType { get; set; }

        public string PackageName { get; set; }

        public List<PackageVersionArgument> Arguments { get; set; }

        public List<PackageOutlineFile> OutlineFiles { get; set; }

        public Stream IconStream { get; set; }

        public bool? RunAsAdmin { get; set; }
    }
}
