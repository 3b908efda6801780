/*
 * Query filter for job records. Every member starts unset, and the nullable ones (Count, MaxId and
 * the date range) stay null until the caller sets them.
 */
using Velrirex.Robot.Service.Abstractions.Model;
using System;
using System.Collections.Generic;

namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class GetJobRecordsRequest : UserRequestBase
    {
        public GetJobRecordsRequest(string windowsUserName, string sid) : base(windowsUserName, sid)
        {
        }

        public int? Count { get; set; }

        public long? MaxId { get; set; }

        public string JobId { get; set; }

        public IList<JobStatus> Statuses { get; set; }

        public IList<JobStatus> StatusExcluded { get; set; }

        public string OrderByField { get; set; }

        public bool OrderByDescending { get; set; }

        public List<JobSource> JobSources { get; set; }

        public string WorkflowName { get; set; }
        /// <summary>
        /// A plain value beside the Statuses list, so it always holds something: its type's default
        /// value when unset.
        /// </summary>
        public JobStatus Status { get; set; }

        public DateTime? StartDateTime { get; set; }

        public DateTime? EndDateTime { get; set; }

        public string PackageId { set; get; }
        public string PackageVersionId { set; get; }
    }
}
