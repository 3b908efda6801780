namespace Velrirex.Robot.Config;

/// <summary>
/// Machine-wide values shared by every worker.
/// </summary>
public static class GlobalConfig
{
    /// <summary>
    /// This machine's id: the systemd/D-Bus machine id, read once.
    /// </summary>
    public static string DeviceMachineCode { get; } = File.ReadAllText(File.Exists("/etc/machine-id") ? "/etc/machine-id" : "/var/lib/dbus/machine-id").Trim();
}
