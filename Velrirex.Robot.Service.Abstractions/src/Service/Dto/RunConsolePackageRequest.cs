/*
 * Run request for a console package identified by package and version ids, name and version, with
 * the IsNeedLogBack flag.
 */
namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class RunConsolePackageRequest : BaseRunJobRequest
    {
        public string PackageVersionId { get; set; }
        public string PackageId { get; set; }
        public string PackageName { get; set; }
        public string PackageVersion { get; set; }

        public bool IsNeedLogBack { get; set; }

        public RunConsolePackageRequest(string windowsUserName, string sid)
            : base(windowsUserName, sid)
        {
        }
    }
}
