/*
 * Final outcomes of a run, with Success as zero default.
 */
using System;

namespace Velrirex.Console.ClusterServices.ExecutionService
{
    public enum RunInstanceResultStatus
    {
        Success = 0,
        Cancelled = 1,
        Failed = 2,
        Aborted = 3,
    }
}
