/*
 * Asks for the stored console configuration, carrying nothing beyond the caller's name and sid.
 */
namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    /// <summary>
    /// 获取Console配置
    /// </summary>
    public class GetConsoleConfigRequest: UserRequestBase
    {
        public GetConsoleConfigRequest(string windowsUserName, string sid): base(windowsUserName, sid)
        {
        }
    }
}
