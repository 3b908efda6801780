/*
 * Asks for the versions of one console package, picked by Id, for the given user.
 */
namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class GetConsolePackageVersionsRequest : UserRequestBase
    {
        public string Id { get; set; }
        public GetConsolePackageVersionsRequest(string windowsUserName, string sid) : base(windowsUserName, sid)
        {
        }
    }
}
