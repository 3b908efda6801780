/*
 * Machine metrics and identity that ConsoleBase requires at construction, where a null provider
 * throws: processor, memory, disk, IO and network usage, OS name, IP addresses, start time and
 * machine id.
 */
using System.Collections.Generic;

namespace Velrirex.Robot.Service.Abstractions.ConsoleProxy
{
    public interface ISystemInfoProvider
    {
        int ProcessorCount { get; }
        decimal ProcessorUsage { get; }
        string ProcessorId { get; }
        string ProcessorName { get; }
        decimal TotalMemory { get; }
        decimal MemoryUsage { get; }
        string MemoryUsageDetails { get; }
        decimal IoWriteUsage { get; }
        decimal IoReadUsage { get; }
        decimal NetworDownUsage { get; }
        decimal NetworUpUsage { get; }
        string OsFriendlyName { get; }
        List<string> IpAddress { get; }
        List<string> HardwareDiskTotalUsageDetails { get; }
        System.DateTimeOffset MachineStartTime { get; }
        string MachineId { get; }
    }
}
