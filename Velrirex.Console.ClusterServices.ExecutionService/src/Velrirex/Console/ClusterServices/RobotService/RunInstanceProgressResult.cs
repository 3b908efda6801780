/*
 * Reports a run instance's progress value and message, keyed by its id.
 */
using System;
namespace Velrirex.Console.ClusterServices.RobotService
{
    public class RunInstanceProgressResult
    {
        public Guid RunInstanceId { get; set; }
        public string Message { get; set; }
        public int Progress{ get; set; }
    }
}
