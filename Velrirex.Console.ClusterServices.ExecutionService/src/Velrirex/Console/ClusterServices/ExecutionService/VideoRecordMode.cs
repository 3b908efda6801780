/*
 * Video recording choices; the second group of names are aliases with the first group's values,
 * while WithAbort adds a new value 5.
 */
using System;

namespace Velrirex.Console.ClusterServices.ExecutionService
{
    public enum VideoRecordMode
    {
        NeverRecord = 0,
        ReportOnlyWhenSucceeded = 1,
        ReportOnlyWhenFailed = 2,
        AlwaysRecord = 3,
        AlwaysReport = 4,
        NoRecord = NeverRecord,
        WithSuccess = ReportOnlyWhenSucceeded,
        WithFailure = ReportOnlyWhenFailed,
        /// <summary>
        /// Aliases AlwaysReport (4), not AlwaysRecord (3).
        /// </summary>
        WithSuccessAndFailure = AlwaysReport,
        WithAbort = 5
    }
}
