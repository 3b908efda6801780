/*
 * Client-side contract for receiving pushed job logs, run-instance state changes and log-query
 * results. Each member is tagged with the SDK version that introduced it.
 */
using RobotServices.Sdk.Interface.DTO.Response;
using RobotServices.Sdk.Interface.Interface;
using System;
using System.Threading.Tasks;

namespace RobotServices.Sdk.Interface.Interface
{
    public interface ICommonClient
    {
        [SdkVersion("1.0")]
        Task JobLogsRecevied(BulkRunInstanceLogsDTO bulkLogEntry);
        [SdkVersion("1.1")]
        Task RunInstanceStateChangeRecevied(RunInstanceStateDTO dto);
        /// <summary>
        /// Delivers entries with lastPartitionKey and lastRowKey, the same shape as
        /// IRobotCallback.ReportLogsQueryResultAsync without its request ID.
        /// </summary>
        [SdkVersion("1.2")]
        Task JobLogsQueryResultRecevied(System.Collections.Generic.IList<Velrirex.Console.ClusterServices.ExecutionService.RunInstanceLogEntryV2> entities, string lastPartitionKey, string lastRowKey);
    }
}
