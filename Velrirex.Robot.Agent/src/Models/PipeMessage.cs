/*
 * Builds the JSON messages written one per line to the pipe. Json.NET writes the enum as a number,
 * so a log line becomes {"Type":1,"Body":"text"}, and ProcessInfo goes inside Body as a JSON
 * string.
 */
using Newtonsoft.Json;

namespace Velrirex.Robot.Agent.Models;

public class PipeMessage
{

    public PipeMessageType Type { get; set; }

    public string Body { get; set; }

    public override string ToString()
    {
        return JsonConvert.SerializeObject(this);
    }

    public class ProcessInfo
    {
        public int ProcessId { get; set; }
        public string ProcessName { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}

public enum PipeMessageType
{
    ProcessInfo,
    Log,
}
