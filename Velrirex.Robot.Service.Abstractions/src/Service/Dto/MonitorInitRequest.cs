/*
 * Monitor init request carrying only the caller's name and sid.
 */
namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class MonitorInitRequest : UserRequestBase
    {
        public MonitorInitRequest(string windowsUserName, string sid) : base(windowsUserName, sid)
        {
        }
    }
}
