/*
 * Exposes machine facts through ISystemInfoProvider. A static constructor runs once per process
 * and caches the machine id, name, processor count, IPv4 addresses, start time and total memory in
 * static fields. Every instance therefore reports the same cached values. The memory and disk
 * detail properties are the exception: they build their strings on each read, and the disk list
 * enumerates the drives again every time. Failures during setup are logged and leave the affected
 * fields at their default values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Velrirex.Robot.Platform.Factory;
using Velrirex.Robot.Service.Abstractions.ConsoleProxy;
using VelrirexLogger = SharedResources.VelrirexLogger;
namespace Velrirex.Robot.Service.Manager;

public class SystemInfoProvider : ISystemInfoProvider
{
    private static readonly VelrirexLogger _logger;
    #region 應用程序資源

    public int ProcessorCount => _processorCount;
    public string ProcessorId => "";
    public decimal TotalMemory => _totalMemory;

    public decimal ProcessorUsage => decimal.Zero;

    public string SystemName => "";

    public decimal MemoryUsage => decimal.Zero;

    public decimal IoWriteUsage => decimal.Zero;

    public decimal IoReadUsage => decimal.Zero;

    public decimal NetworDownUsage => decimal.Zero;

    public decimal NetworUpUsage => decimal.Zero;

    #endregion

    #region 系統資源

    /// <summary>
    /// Computed on every read from the cached total and _memoryUsage.
    /// </summary>
    public string MemoryUsageDetails => GetMemoryUsageDetails();

    /// <summary>
    /// A fresh list on each read, so callers may change it without affecting later reads.
    /// </summary>
    public List<string> HardwareDiskTotalUsageDetails => GetHardwareDiskUsageDetails();

    public string ProcessorName => _processorName;

    public string MachineName => _machineName;

    public string OsFriendlyName => _osFriendlyName;

    public List<string> IpAddress => _ipAddress;

    public DateTimeOffset MachineStartTime => _machineStartTime;

    public string MachineId => _machineId;
    #endregion



    #region 私有欄位
    private decimal _memoryUsage;

    #endregion

    #region 程式固定資源（只需初始化一次）
    private static readonly string _machineName;
    private static readonly string _processorName;
    private static readonly int _processorCount;
    private static decimal _totalMemory;
    private static decimal _totalMemoryGB;
    private static readonly string _osFriendlyName;
    private static readonly List<string> _ipAddress;
    private static readonly ulong _installedMemory;
    private static readonly DateTimeOffset _machineStartTime;
    private static readonly string _machineId;

    #endregion

    /// <summary>
    /// 初始化設備信息
    /// </summary>
    static SystemInfoProvider()
    {
        // Assigned before the try block because the catch block and the helpers it calls all log
        // through _logger.
        _logger = VelrirexLogger.GetLogger<SystemInfoProvider>();
        // One try covers every step, so the first failure skips all later ones; for example, a DNS
        // error in GetIpAddress leaves the start time and total memory unset.
        try
        {
            _machineId = Config.GlobalConfig.DeviceMachineCode;
            _machineName = Environment.MachineName;
            _processorCount = Environment.ProcessorCount;
            _ipAddress = GetIpAddress();
            _machineStartTime = GetMachineStartTime();
            InitTotalMemory();
        }
        catch (Exception ex)
        {
            _logger.Error(ex, "SystemInfoProvider init failed");
        }
    }

    private static void InitTotalMemory()
    {
        try
        {
            _totalMemory = PlatformFactory.SystemManager.GetTotalMemory();
            // Divides the platform total by 1024 and rounds to one decimal, so a total of 16384
            // becomes 16.0; that value is shown with a "G" suffix in the memory details.
            _totalMemoryGB = decimal.Round(_totalMemory / 1024, 1);
        }
        catch (Exception ex)
        {
            _logger.Error(ex, "InitTotalMemory error");
        }
    }

    private static List<string> GetIpAddress()
    {
        List<string> ip = new List<string>();
        // Resolves the local host name and then reads every address registered for it.
        string hostName = Dns.GetHostName();//获取本机名
        IPHostEntry localhost = Dns.GetHostEntry(hostName);
        for (int i = 0; i < localhost.AddressList.Length; i++)
        {
            // Keeps IPv4 addresses only; IPv6 entries are skipped.
            if (localhost.AddressList[i].AddressFamily == AddressFamily.InterNetwork)
            {
                ip.Add(localhost.AddressList[i].ToString()); //获取本机局域网Ip地址
            }
        }

        return ip;
    }


    private static DateTimeOffset GetMachineStartTime()
    {
        try
        {
            var startTime = PlatformFactory.SystemManager.GetSystemStartTime();
            // Normalized to UTC so every consumer sees one offset.
            return startTime.ToUniversalTime();
        }
        catch (Exception ex)
        {
            _logger.Error(ex, "GetMachineStartTime failed");
        }
        // If the platform call fails, the start time is default(DateTimeOffset), the minimum
        // value.
        return default(DateTimeOffset);
    }


    #region 訊息顯示

    protected string GetMemoryUsageDetails()
    {
        try
        {
            if (_totalMemoryGB == decimal.MinusOne)
            {
                return string.Empty;
            }

            // Used GB is total GB times the usage percent divided by 100, rounded to one decimal:
            // a total of 16.0 at 25 percent gives "4.0/16.0G(25%)".
            var use = decimal.Round(_totalMemoryGB * _memoryUsage / 100, 1);
            return $"{use}/{_totalMemoryGB}G({_memoryUsage}%)";
        }
        catch
        {
            // Any failure yields an empty string instead of an exception to the property reader.
            return string.Empty;
        }
    }

    protected List<string> GetHardwareDiskUsageDetails()
    {
        var messages = new List<string>();
        try
        {
            decimal allTotal = 0;
            decimal allCanUse = 0;
            var disks = DriveInfo.GetDrives();
            foreach (DriveInfo disk in disks)
            {
                // Drives that are not ready are left out of both the list and the totals.
                if (disk.IsReady)
                {
                    // Bytes are divided by 2^30 and kept to five decimals, so small drives still
                    // show a value: 104857600 bytes becomes 0.09766. Values of 1 or more are
                    // rounded again to one decimal, so 536870912000 bytes becomes 500.0.
                    var totalSize = decimal.Round(disk.TotalSize / 1073741824.0m, 5);
                    var canUse = decimal.Round(disk.TotalFreeSpace / 1073741824.0m, 5);
                    if (totalSize >= decimal.One)
                    {
                        totalSize = decimal.Round(totalSize, 1);
                    }
                    if (canUse >= decimal.One)
                    {
                        canUse = decimal.Round(canUse, 1);
                    }
                    // The totals add up the already-rounded per-drive values, not the raw byte
                    // counts.
                    allTotal += totalSize;
                    allCanUse += canUse;
                    // A name like "C:\" loses ":\" and appears as "C:120.5/500.0G"; names without
                    // that suffix are kept as they are.
                    messages.Add(
                        $"{disk.Name.Replace(":\\", "")}:{canUse}/{totalSize}G");
                }
            }

            // The aggregate "free/total G" entry goes to index 0 after the loop, so callers find
            // the summary first and the drives after it.
            messages.Insert(0, $"{allCanUse}/{allTotal}G");
        }
        catch
        {
        }

        // If an exception occurs partway, the list holds only the drives added so far and has no
        // summary entry.
        return messages;
    }
    #endregion


}
