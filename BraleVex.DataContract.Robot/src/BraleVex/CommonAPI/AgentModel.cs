using System.Collections.Generic;

namespace BraleVex.CommonAPI.Models.V3.Agent
{
    /// <summary>
    /// A request that the robot relays to the console on an executor's behalf.
    /// </summary>
    public class AgentModel
    {
        public string RouteUrl { get; set; }
        public Dictionary<string, string> Headers { get; set; }
        public Dictionary<string, object> Bodies { get; set; }
        public Dictionary<string, object> Parameters { get; set; }
        public List<string> Files { get; set; }
        public string Extends { get; set; }
        public IDictionary<string, object> Queries { get; set; }
    }
}
