/*
 * Linux answers to ISystemManager: profile and autostart lookups, the service endpoint address,
 * and boot time and memory read from /proc. Every per-user lookup resolves to the current user,
 * because UserManager ignores its sid argument. The endpoint negotiation is a handshake through a
 * ".tcp" file in the user's robot data folder. The monitor service must run DetermineNamedPipeHost
 * first to write the file; other modules read it within about four seconds, or they throw.
 */
using System.Globalization;
using System.IO;
using System.Net.NetworkInformation;
using Velrirex.Robot.Common;
using Velrirex.Robot.Common.Enums;
using Velrirex.Robot.Platform.Interface;
using Velrirex.Robot.Platform.Interface.Models;

namespace Velrirex.Robot.Platform.Linux;

public class SystemManager : ISystemManager
{
    public List<UserProfileModel> GetAllProfilePath()
    {
        // Only the current user is reported, as a one-item list.
        var user = UserManager.InternalGetCurrent();
        return new List<UserProfileModel>
        {
            new() { Uid = user.Uid, UserName = user.UserName, HomePath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) }
        };
    }

    public bool IsSystemAccount()
    {
        return false;
    }

    /// <summary>
    /// The monitor starts with the session through an XDG autostart entry, the user's or the
    /// machine's.
    /// </summary>
    public bool IsMonitorRunOnStartup(string sid)
    {
        // The sid does not change the result, since InternalGetUserHomePath always returns the
        // current user's home.
        return File.Exists(Path.Combine(UserManager.InternalGetUserHomePath(sid), ".config", "autostart", MonitorAutostartFileName));
    }

    public bool IsMonitorRunOnStartupOnMachine()
    {
        return File.Exists(Path.Combine("/etc/xdg/autostart", MonitorAutostartFileName));
    }

    private const string MonitorAutostartFileName = Consts.ProductName + ".desktop";

    public void RemoveMonitorRunOnStartup(string sid)
    {
        throw new NotImplementedException();
    }

    public void RemoveMonitorRunOnStartupOnMachine()
    {
        throw new NotImplementedException();
    }

    public void SetMonitorRunOnStartup(string sid, bool ignoreIfNotSet = false)
    {
        throw new NotImplementedException();
    }

    public void SetRunOnStartupOnLocalMachine(bool ignoreIfNotSet = false)
    {
        throw new NotImplementedException();
    }

    public string DetermineNamedPipeHost(ServiceRunMode serviceRunMode)
    {
        // Host mode uses a fixed address, and the port file is not touched.
        if (serviceRunMode == ServiceRunMode.Host)
            return Consts.NetTcpEndpointAddress;

        var portPath = ".tcp";
        var runPortFile = Path.Combine(UserManager.InternalGetCurrentUserRobotDataPath(), portPath);
        if (Consts.CurrentModule == RobotModule.RobotMonitorService)
        {
            int port = Consts.NetTcpEndpointPerUserPort;
            // Scans upward from the configured per-user port. If that port and the next one are
            // listening, the port two above is chosen.
            for (; IsPortOccupied(port); port++) { }

            var url = $"net.tcp://127.0.0.1:{port}";
            WritePortFile(runPortFile, url); //写文件
            return url;
        }
        else
        {
            // Checks up to four times, one second apart, for the file the monitor service writes.
            for (int i = 0; i <= 3; i++)
            {
                if (File.Exists(runPortFile))
                    return File.ReadAllText(runPortFile); //读文件
                Thread.Sleep(1000);
            }
        }

        throw new Exception("determin error:" + Consts.CurrentModule.ToString());
    }
    /// <summary>
    /// Write errors are swallowed, so the monitor still returns its URL; readers then find no file
    /// and throw after polling.
    /// </summary>
    static void WritePortFile(string runPortFile, string url)
    {
        try
        {
            var dirPath = Path.GetDirectoryName(runPortFile);
            if (!Directory.Exists(dirPath))
                Directory.CreateDirectory(dirPath);
            File.WriteAllText(runPortFile, url);
        }
        catch (Exception)
        {
        }
    }
    /// <summary>
    /// Only active TCP listeners count, so a port held in some other state is treated as free.
    /// </summary>
    bool IsPortOccupied(int port)
    {
        var ipProperties = IPGlobalProperties.GetIPGlobalProperties();
        foreach (var l in ipProperties.GetActiveTcpListeners())
        {
            if (l.Port == port) { return true; }
        }
        return false;
    }

    public DateTime GetSystemStartTime()
    {
        const string uptimeFilePath = @"/proc/uptime";
        if (!File.Exists(uptimeFilePath))
            throw new InvalidOperationException($"{uptimeFilePath} missing");

        var uptimeText = File.ReadAllText(uptimeFilePath);
        if (uptimeText == null)
            throw new InvalidOperationException($"{uptimeFilePath} is empty");

        var dataParts = uptimeText.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (dataParts.Length == 0)
            throw new InvalidOperationException($"{uptimeFilePath} has no content");

        // The first field of /proc/uptime is seconds since boot. For "12345.67 54321.00" the cast
        // truncates to 12345, and the result is local now minus 12345 seconds.
        if (decimal.TryParse(dataParts[0], NumberStyles.Number, CultureInfo.InvariantCulture, out var seconds))
        {
            return DateTime.Now.AddSeconds(-1 * (int)seconds);
        }
        else
        {
            throw new InvalidOperationException($"{uptimeFilePath} cannot cast to seconds");
        }

    }

    public decimal GetTotalMemory()
    {
        const string memInfoFilePath = @"/proc/meminfo";
        if (!File.Exists(memInfoFilePath))
            throw new InvalidOperationException($"{memInfoFilePath} missing");

        // A line such as "MemTotal:       8000000 kB" gives 8000000 / 1024 = 7812.5, that is, the
        // value in MiB rounded to two places.
        foreach (var line in File.ReadLines(memInfoFilePath))
        {
            if (line.StartsWith("MemTotal"))
            {
                var dataParts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (dataParts.Length <= 1)
                    throw new InvalidOperationException($"{memInfoFilePath} MemTotal has no content");

                if (long.TryParse(dataParts[1], out var memory))
                {
                    return decimal.Round(Convert.ToDecimal(memory) / 1024, 2);
                }
            }
        }
        // Also reached when the MemTotal number fails to parse, because the loop just moves on.
        throw new InvalidOperationException($"{memInfoFilePath} is empty");
    }

    public string GetExecutorDebugPath()
    {
        // No executor debug path exists here; callers get an empty string.
        return "";
    }

    public string GetGlobalRobotDataPath() => "/var/Velrirex/Velrirex Robot";
    public string GetGlobalUserActivateConfigPath()
    {
        throw new NotImplementedException();
    }

    public string GetGlobalUserConfigFilePath()
    {
        throw new NotImplementedException();
    }

    public string GetGlobalDgsStoragePath()
    {
        throw new NotImplementedException();
    }
}
