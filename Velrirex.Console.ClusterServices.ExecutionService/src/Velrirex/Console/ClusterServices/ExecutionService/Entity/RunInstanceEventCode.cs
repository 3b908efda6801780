/*
 * Events a run instance can report, numbered explicitly from Completed (0) to Resumed (5).
 */
using System;

namespace Velrirex.Console.ClusterServices.ExecutionService.Entity
{
    public enum RunInstanceEventCode
    {
        Completed = 0,
        Message = 1,
        RequestedStop = 2,
        Running = 3,
        Paused = 4,
        Resumed = 5
    }
}
