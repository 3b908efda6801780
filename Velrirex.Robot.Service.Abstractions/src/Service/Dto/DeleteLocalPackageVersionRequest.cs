/*
 * Asks to delete one local package version, chosen by Id, for the given user and sid.
 */
namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class DeleteLocalPackageVersionRequest : UserRequestBase
    {
        public string Id { get; set; }

        public DeleteLocalPackageVersionRequest(string windowsUserName, string sid) : base(windowsUserName, sid)
        {
        }
    }
}
