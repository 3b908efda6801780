/*
 * Pairs a run instance ID with its state for ICommonClient.RunInstanceStateChangeRecevied.
 */
using Velrirex.Console.ClusterServices.ExecutionService;
using System;

namespace RobotServices.Sdk.Interface.DTO.Response
{
    public class RunInstanceStateDTO
    {
        public Guid RunInstanceId { get; set; }
        public RunInstanceState State { get; set; }
    }
}
