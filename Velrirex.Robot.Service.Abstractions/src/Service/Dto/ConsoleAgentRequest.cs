/*
 * Describes one call relayed to the console API. RouteUrl names the endpoint and RequestType the
 * kind of request, while the dictionaries, file list and Extends carry its content.
 */
using Velrirex.Robot.Common;
using System.Collections.Generic;

namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    /// <summary>
    /// 调用Console API
    /// </summary>
    public sealed class ConsoleAgentRequest : UserRequestBase
    {
        public ConsoleAgentRequest(string windowsUserName, string sid) : base(windowsUserName, sid)
        {
        }

        public string RouteUrl { get; set; }
        public ConsoleRequestType RequestType { get; set; }
        public Dictionary<string, string> Headers { get; set; }
        public Dictionary<string, object> Bodies { get; set; }
        public Dictionary<string, object> Parameters { get; set; }

        public List<string> Files { get; set; }
        public string Extends { get; set; }
        /// <summary>
        /// Typed as IDictionary, unlike Bodies and Parameters, so any dictionary implementation can
        /// be assigned.
        /// </summary>
        public IDictionary<string, object> Queries { get; set; }
        public ActivityType ActivityType { get; set; }
    }
}
