/*
 * Telemetry request carrying a types string and a string map of extra data, on behalf of a Windows
 * user and sid.
 */
using System.Collections.Generic;

namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class SendTelemetryLogRequest : UserRequestBase
    {
        public string Types { get; set; }

        public Dictionary<string, string> OuterData { get; set; }

        public SendTelemetryLogRequest(string windowsUserName, string sid) : base(windowsUserName, sid)
        {
        }
    }
}
