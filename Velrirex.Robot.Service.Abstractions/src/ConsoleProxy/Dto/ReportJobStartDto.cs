/*
 * Payload for ConsoleBase.ReportJobStart that describes a job as it begins: job ids, arguments,
 * starting user, start time, package identity, source and trigger type, plus nullable scheduler
 * id, admin flag and a timeout setting.
 */
using Velrirex.Robot.Common.Enums;
using Velrirex.Robot.Common.Models;
using Velrirex.Robot.Service.Abstractions.Entity;
using Velrirex.Robot.Service.Abstractions.Model;
using System;
using System.Collections.Generic;

namespace Velrirex.Robot.Service.Abstractions.ConsoleProxy.Dto
{
    public class ReportJobStartDto
    {
        public string JobId { get; set; }
        public string SourceJobId { get; set; }
        public List<Argument> Arguments { get; set; }
        public ConsoleUser User { get; set; }
        public DateTime JobStartTime { get; set; }
        public string Name { get; set; }
        public string PackageName { get; set; }
        public string PackageVersion { get; set; }
        /// <summary>
        /// JobSource has Velrirex and ProjectFolder sharing the value 3, so the two read as the
        /// same source.
        /// </summary>
        public JobSource Source { get; set; }
        public JobTriggeredType TriggeredType { get; set; }
        /// <summary>
        /// These nullable fields can be left unset when no scheduler id or admin choice applies.
        /// </summary>
        public long? TaskSchedulerId { get; set; }
        public string TaskSchedulerName { get; set; }
        public bool? RunAsAdmin { get; set; }
        public TimeoutSetting Timeout { get; set; }
        public string PackageId { get; set; }
        public string PackageVersionId { get; set; }
    }
}
