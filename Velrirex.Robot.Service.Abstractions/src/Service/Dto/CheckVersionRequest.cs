/*
 * Asks whether a newer robot version exists, carrying only the caller's name and sid.
 */
namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    /// <summary>
    /// 检查机器人新版本
    /// </summary>
    public class CheckVersionRequest: UserRequestBase
    {
        public CheckVersionRequest(string windowsUserName, string sid): base(windowsUserName, sid)
        {
        }

    }
}
