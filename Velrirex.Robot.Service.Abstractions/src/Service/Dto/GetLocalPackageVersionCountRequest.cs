/*
 * Asks how many local versions exist of the package named in PackageName.
 */
namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class GetLocalPackageVersionCountRequest: UserRequestBase
    {
        public GetLocalPackageVersionCountRequest(string windowsUserName, string sid): base(windowsUserName,sid)
        {
        }

        public string PackageName { get; set; }
    }
}
