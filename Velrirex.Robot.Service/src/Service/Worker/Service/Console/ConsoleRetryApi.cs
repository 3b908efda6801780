/*
 * Enumerates four console API operations: ReportResult, UploadVideo, UpdateResultVideoId and
 * ReportStart.
 */
using System.Collections.Concurrent;

namespace Velrirex.Robot.Service.Worker.Service.Console
{
    public enum ConsoleRetryApi
    {
        ReportResult,

        UploadVideo,

        UpdateResultVideoId,

        ReportStart
    }
}
