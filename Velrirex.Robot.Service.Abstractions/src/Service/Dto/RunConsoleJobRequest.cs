/*
 * Run request for a job issued from the console, carrying its workflow, package ids and version,
 * run instance, executing user, video report mode and custom properties.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class RunConsoleJobRequest : BaseRunJobRequest
    {
        public string ConsoleJobId { get; set; }

        public string WorkflowName { get; set; }

        public string PackageVersion { get; set; }

        /// <summary>
        /// Starts empty rather than null.
        /// </summary>
        public Dictionary<string,string> CustomProperties { get; set; } = new Dictionary<string, string>();
        public string PackageId { get; set; }
        public string PackageVersionId { get; set; }

        public string ConsoleRunInstanceId { get; set; }

        public string ExecuteUserName { get; set; }

        public VideoReportMode ReportMode { get; set; }

        /// <summary>
        /// Passes null for both base constructor arguments.
        /// </summary>
        public RunConsoleJobRequest() : base(null, null)
        {
        }
    }
}
