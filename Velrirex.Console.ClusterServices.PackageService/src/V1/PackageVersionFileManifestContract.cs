using System.Collections.Generic;

namespace Velrirex.Console.ClusterServices.PackageService.V1
{
    /// <summary>
    /// Manifest describing what a version file contains: project info, the package name and the
    /// file names it holds.
    /// </summary>
    public class PackageVersionFileManifestContract
    {
        /// <summary>
        /// 项目的类型
        /// </summary>
        public string ProjectType { get; set; }

        /// <summary>
        /// 项目名称
        /// </summary>
        public string ProjectName { get; set; }

        /// <summary>
        /// 技术包名称
        /// </summary>
        public string PackageName { get; set; }

        /// <summary>
        /// 技术包中文件名
        /// </summary>
        public IEnumerable<string> Items { get; set; }

        /// <summary>
        /// 项目的版本
        /// </summary>
        public string ProjectVersion { get; set; }

        /// <summary>
        /// 协议版本
        /// </summary>
        public string SchemaVersion { get; set; }
    }
}
