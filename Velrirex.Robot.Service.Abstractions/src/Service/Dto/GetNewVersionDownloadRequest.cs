/*
 * Asks for the new-version download, carrying only the caller's name and sid.
 */
namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class GetNewVersionDownloadRequest: UserRequestBase
    {
        public GetNewVersionDownloadRequest(string windowsUserName, string sid): base(windowsUserName,sid)
        {
        }
    }
}
