/*
 * Pages through local versions of one package. PageSize and PageIndex are plain ints and start at
 * zero if unset.
 */
namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class GetLocalPackageVersionsRequest: UserRequestBase
    {
        public GetLocalPackageVersionsRequest(string windowsUserName, string sid): base(windowsUserName,sid)
        {
        }

        public string PackageName { get; set; }

        public int PageSize { get; set; }
        public int PageIndex { get; set; }
    }
}
