/*
 * Request verbs for console calls, video report modes with alias names, and activity types.
 */
using Velrirex.Robot.Common;
using Velrirex.Robot.Common.Enums;
using System;

namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public enum ConsoleRequestType
    {
        Get = 0,
        Post = 1,
        Put = 2,
        Delete = 3,
        Patch = 4,
    }

    public enum VideoReportMode : short
    {
        ReportOnlyWhenSucceeded = 0,
        ReportOnlyWhenFailed = 1,
        NoReport = 2,
        AlwaysReport = 3,
        /// <summary>
        /// The aliases share the numbers of the four main modes. For example, Success,
        /// ReportOnlySucceeded and ReportOnlyWhenSucceeded are all 0, and Abort alone takes 4.
        /// </summary>
        ReportOnlySucceeded = ReportOnlyWhenSucceeded,
        ReportOnlyFailed = ReportOnlyWhenFailed,
        Never = NoReport,
        Always = AlwaysReport,
        Success = ReportOnlyWhenSucceeded,
        Failure = ReportOnlyWhenFailed,
        All = AlwaysReport,
        Abort = 4,
    }

    public enum ActivityType
    {
        AiHub = 0,
        Console = 1
    }
}
