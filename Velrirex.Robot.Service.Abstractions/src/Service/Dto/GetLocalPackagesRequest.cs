/*
 * Pages through local packages matching SearchPattern. PageSize and PageIndex are plain ints that
 * default to zero when unset.
 */
namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class GetLocalPackagesRequest : UserRequestBase
    {
        public string SearchPattern { get; set; }
        public int PageSize { get; set; }
        public int PageIndex { get; set; }
        public GetLocalPackagesRequest(string windowsUserName, string sid) : base(windowsUserName, sid)
        {
        }
    }
}
