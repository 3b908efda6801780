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

    /// <summary>
    /// The programs a job starts: the executor, the agent that records the screen, and the ffmpeg
    /// it records with; set from the settings when the service starts.
    /// </summary>
    public static string ExecutorPath { get; set; }

    public static string AgentPath { get; set; }

    public static string FfmpegPath { get; set; }
}
