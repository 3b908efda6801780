/*
 * Defines the JSON messages exchanged with the gateway. Every frame is a BaseMessage holding an
 * action name and a body that is another object already serialized to a JSON string. The typed
 * constructors choose the action for each outgoing message, and ToString serializes the envelope,
 * so a body is encoded twice. Incoming frames are read in the reverse order: first the envelope,
 * then Body into the type the action implies.
 */
using Velrirex.Robot.Service.Abstractions.ConsoleProxy.Dto;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Velrirex.Robot.ConsoleAPI.Belretec.DTO
{
    class ErrorMessage
    {
        public int ErrorCode { get; set; }

        public string Message { get; set; }
    }

    class ExecuteMessage
    {
        /// <summary>
        /// GUID
        /// </summary>
        public string RunInstanceId { get; set; }

        public string PackageDownloadUri { get; set; }

        public string FileUploadUri { get; set; }

        public List<ArgumentDTO> Arguments { get; set; }

        public VideoRecordMode VideoRecordMode { get; set; }

        public bool VideoRecordRequired { get; set; }

        public string UserId { get; set; }

        public string UserName { get; set; }
    }

    class ArgumentDTO 
    {
        public string Name { get; set; }

        public string Type { get; set; }

        public string Value { get; set; }
    }

    class BaseMessage
    {
        public string Action { get; set; }

        public string Body { get; set; }

        /// <summary>
        /// A whitespace-only body counts as empty, so such a frame is rejected before any body
        /// parsing.
        /// </summary>
        public bool IsBodyEmpty()
        {
            return string.IsNullOrWhiteSpace(Body);
        }

        /// <summary>
        /// Used by JsonConvert to create envelopes for incoming frames.
        /// </summary>
        public BaseMessage() { }

        /// <summary>
        /// Private, so outgoing envelopes come only from the typed constructors, each tied to one
        /// action name. Example: a HeartbeatMessage with id "x" becomes Action "Heartbeat" with
        /// Body "{\"RunInstanceId\":\"x\"}".
        /// </summary>
        BaseMessage(string action, object body)
        { 
            Action = action;
            Body = JsonConvert.SerializeObject(body);
        }

        public BaseMessage(RegisterMessage reg) : this("Register", reg)
        {
        }
        
        public BaseMessage(HeartbeatMessage reg) : this("Heartbeat", reg)
        {
        }

        public BaseMessage(ReportLogsMessage reg) : this("ReportLogs", reg)
        {
        }

        public BaseMessage(ReportFinishMessage req) : this("ReportFinish", req)
        {
        }

        /// <summary>
        /// Video reports travel under the action "ReportVideoRecord".
        /// </summary>
        public BaseMessage(ReportVideoMessage req) : this("ReportVideoRecord", req)
        {
        }

        public BaseMessage(ReportStartMessage req) : this("ReportStart", req)
        {
        }

        /// <summary>
        /// Body is written as a string value, so the inner JSON appears escaped inside the
        /// envelope.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    class RegisterMessage
    {
        /// <summary>
        /// 供应商提供的注册码
        /// </summary>
        public string SupplierCode { get; set; }

        /// <summary>
        /// 供应商提供的注册Key (md5(注册码\n供应商提供的KEY)
        /// </summary>
        public string SupplierSecret { get; set; }
    }

    class HeartbeatMessage
    {
        /// <summary>
        /// GUID
        /// </summary>
        public string RunInstanceId { get; set; }
    }

    class ReportLogsMessage
    {
        /// <summary>
        /// GUID
        /// </summary>
        public string RunInstanceId { get; set; }

        /// <summary>
        /// Starts as an empty list; BelretecRobot.ReportLogs replaces it with the caller's list,
        /// which it has already checked to be non-empty.
        /// </summary>
        public List<LogModel> Logs { get; set; } = new List<LogModel>();
    }

    class ReportFinishMessage
    {
        /// <summary>
        /// GUID
        /// </summary>
        public string RunInstanceId { get; set; }

        public RunInstanceResultStatus Status { get; set; }

        /// <summary>
        /// Nullable here, but BelretecRobot always sends a number, turning null into 0.
        /// </summary>
        public int? ErrorCode { get; set; }
    }
    class ReceiveLicenseMessage
    {
        /// <summary>
        /// license内容
        /// </summary>
        public string LicenseContent { get; set; }
    }

    class ReportVideoMessage 
    {
        /// <summary>
        /// GUID
        /// </summary>
        public string RunInstanceId { get; set; }

        public string VideoId { get; set; }
    }

    /// <summary>
    /// BelretecRobot.ReportStart sets neither Description, WorkflowId nor RobotSdkVersion, so these
    /// serialize as null.
    /// </summary>
    class ReportStartMessage
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public DateTimeOffset? StartedAtUTC { get; set; }

        public Guid? WorkflowId { get; set; }

        public string JobId { get; set; }

        public string PackageName { get; set; }

        public List<PackageVersionArgument> Arguments { get; set; }

        public string PackageVersion { get; set; }

        public DateTimeOffset? ModifiedAt { get; set; }

        public Guid? ModifiedBy { get; set; }

        public string ModifiedByName { get; set; }

        public string RobotSdkVersion { get; set; }

        public string JobStartedBy { get; set; }

        public class PackageVersionArgument
        {
            public string Name { get; set; }

            public string Type { get; set; }

            public string DefaultValue { get; set; }
        }
    }

    class LogModel
    {
        public string RunInstanceId { get; set; }
        public string Content { get; set; }
        public DateTime LogAt { get; set; }
        public LogLevel LogLevel { get; set; }
        public string Screenshot { get; set; }
    }
}
