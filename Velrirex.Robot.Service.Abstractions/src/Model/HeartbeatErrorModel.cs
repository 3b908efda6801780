/*
 * Pairs a heartbeat error message with an exception object.
 */
using System;

namespace Velrirex.Robot.Service.Abstractions.Model
{
    public class HeartbeatErrorModel
    {
        public string Message { get; set; }
        public Exception Exception { get; set; }
    }
}
