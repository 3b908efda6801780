/*
 * Sends a console operation as a data string with key-value properties, which stay null until set.
 */
using System.Collections.Generic;

namespace Velrirex.Robot.Service.Abstractions.Worker.Console.Dto
{
    /// <summary>
    /// 发起Console操作
    /// </summary>
    public class SendConsoleOperationRequest
    {
        public string OperationData { get; set; }

        public Dictionary<string, string> Properties { get; set; }
    }
}
