/*
 * Lists console packages with an optional SearchKey, for the given user name and sid.
 */
namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class GetConsolePackagesRequest : UserRequestBase
    {
        public string SearchKey { get; set; }
        public GetConsolePackagesRequest(string windowsUserName, string sid) : base(windowsUserName, sid)
        {
        }
    }
}
