/*
 * Result of a synchronous resume, sent through IRobotCallback.ReportResumeResultSync with Success,
 * ErrorCode and Message.
 */
using System;

namespace RobotServices.Sdk.Interface.DTO.Request
{
    public class ReportResumeResultSyncRequestDTO
    {
        public enum ResumeResultSyncErrorCode
        { 
            Unknown = 999,
            /// <summary>
            /// Takes the next value after Unknown, so it equals 1000.
            /// </summary>
            RobotNotSupport,
        }

        public Guid MessageId { get; set; }
        public bool Success { get; set; }
        public ResumeResultSyncErrorCode ErrorCode { get; set; }
        public string Message { get; set; }
    }
}
