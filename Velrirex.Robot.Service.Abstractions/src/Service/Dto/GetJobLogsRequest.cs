/*
 * Asks for one job's log lines. MaxLineCount, SkipLineCount and LogType are nullable and start
 * null, so each can be left unset.
 */
using Velrirex.Robot.Service.Abstractions.Model;

namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class GetJobLogsRequest : UserRequestBase
    {
        public string JobId { get; set; }
        public int? MaxLineCount { get; set; }
        public LogType? LogType { get; set; }

        public int? SkipLineCount { set; get; }

        public GetJobLogsRequest(string windowsUserName, string sid) : base(windowsUserName, sid)
        {
        }
    }
}
