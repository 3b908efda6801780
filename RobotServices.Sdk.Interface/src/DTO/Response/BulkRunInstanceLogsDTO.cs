/*
 * Batch of run-instance log entries delivered through ICommonClient.JobLogsRecevied.
 */
using Velrirex.Console.ClusterServices.ExecutionService;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RobotServices.Sdk.Interface.DTO.Response
{
    public class BulkRunInstanceLogsDTO
    {
        /// <summary>
        /// Read from the first entry only, and an empty list yields Guid.Empty.
        /// </summary>
        public Guid RunInstanceId => Logs.Any() ? Logs[0].RunInstanceId : Guid.Empty;

        public IList<RunInstanceLogEntryV2> Logs { get; set; } = new List<RunInstanceLogEntryV2>();
    }
}
