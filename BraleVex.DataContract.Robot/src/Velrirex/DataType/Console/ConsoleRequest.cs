/*
 * Describes one console API call that an executor asks the robot to make. It holds the route, HTTP
 * verb, headers, body, parameters, files and queries, and whether the call targets AiHub or the
 * console.
 */
using System.Collections.Generic;

namespace Velrirex.DataType.Console
{
    /// <summary>
    /// 执行器经由Robot调用Console API的请求
    /// </summary>
    public class ConsoleRequest
    {
        public string RouteUrl { get; set; }
        public ConsoleRequestType RequestType { get; set; }
        public Dictionary<string, string> Headers { get; set; }
        public Dictionary<string, object> Bodies { get; set; }
        public Dictionary<string, object> Parameters { get; set; }

        public List<string> Files { get; set; }
        public string Extends { get; set; }
        public IDictionary<string, object> Queries { get; set; }
        public ActivityType ActivityType { get; set; }
    }

    /// <summary>
    /// The explicit values keep each verb's number fixed, even if the members are reordered.
    /// </summary>
    public enum ConsoleRequestType
    {
        Get = 0,
        Post = 1,
        Put = 2,
        Delete = 3,
        Patch = 4,
    }

    public enum ActivityType
    {
        AiHub = 0,
        Console = 1
    }
}
