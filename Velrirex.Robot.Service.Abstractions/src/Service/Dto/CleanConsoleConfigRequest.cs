/*
 * Asks to clear the stored console configuration, with no data beyond the caller's name and sid.
 */
namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    /// <summary>
    /// 清除Console配置
    /// </summary>
    public class CleanConsoleConfigRequest: UserRequestBase
    {
        public CleanConsoleConfigRequest(string windowsUserName, string sid): base(windowsUserName, sid)
        {
        }
    }
}
