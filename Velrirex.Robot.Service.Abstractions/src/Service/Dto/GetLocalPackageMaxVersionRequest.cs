/*
 * Asks for the highest local version of the package given by Name, for this user.
 */
namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class GetLocalPackageMaxVersionRequest : UserRequestBase
    {
        public string Name { get; set; }

        public GetLocalPackageMaxVersionRequest(string windowsUserName, string sid) : base(windowsUserName, sid)
        {
        }
    }
}
