/*
 * Run request for a local package that can name the package in two ways: by version id through
 * IdRequest, or by package name and version through NameVersion.
 */
namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class RunLocalPackageRequest : BaseRunJobRequest
    {
        public VersionIdRequest IdRequest { get; set; }

        public NameVersionRequest NameVersion { get; set; }

        public RunLocalPackageRequest(string windowsUserName, string sid) : base(windowsUserName, sid)
        {
        }

        public class VersionIdRequest
        {
            public string PackageVersionId { get; set; }
        }

        public class NameVersionRequest
        {
            public string PackageName { get; set; }
            public string PackageVersion { get; set; }
        }
    }
}
