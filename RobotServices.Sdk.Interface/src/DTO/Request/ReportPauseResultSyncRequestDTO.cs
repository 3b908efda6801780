/*
 * Result of a synchronous pause, sent through IRobotCallback.ReportPauseResultSync with Success,
 * ErrorCode and Message.
 */
using System;

namespace RobotServices.Sdk.Interface.DTO.Request
{
    public class ReportPauseResultSyncRequestDTO
    {
        public enum PauseResultSyncErrorCode
        { 
            Unknown = 999,
            /// <summary>
            /// Takes the next value after Unknown, so it equals 1000.
            /// </summary>
            RobotNotSupport,
        }

        public Guid MessageId { get; set; }
        public bool Success { get; set; }
        public PauseResultSyncErrorCode ErrorCode { get; set; }
        public string Message { get; set; }
    }
}
