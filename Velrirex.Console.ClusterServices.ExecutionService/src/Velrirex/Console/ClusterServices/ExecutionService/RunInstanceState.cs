/*
 * Stored run states; ToDisplayState shows Created and Cancelling as Running, Aborted as Cancelled.
 */
using System;

namespace Velrirex.Console.ClusterServices.ExecutionService
{
    public enum RunInstanceState
    {
        Created = 0,
        Running = 1,
        Failed = 2,
        Cancelled = 3,
        Succeeded = 4,
        Cancelling = 5,
        Paused = 6,
        Aborted = 7
    }
}
