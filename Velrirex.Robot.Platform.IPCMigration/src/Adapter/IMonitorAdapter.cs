namespace Velrirex.Robot.Platform.IPCMigration.Adapter
{
    /// <summary>
    /// Marks the adapter of a client (monitor or executor).
    /// </summary>
    public interface IMonitorAdapter
    {
    }
}
