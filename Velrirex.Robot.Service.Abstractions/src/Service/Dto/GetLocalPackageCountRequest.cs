/*
 * Asks how many local packages there are, with SearchPattern as the filter text.
 */
namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class GetLocalPackageCountRequest : UserRequestBase
    {
        public string SearchPattern { get; set; }
        public GetLocalPackageCountRequest(string windowsUserName, string sid): base(windowsUserName,sid)
        {
        }
    }
}
