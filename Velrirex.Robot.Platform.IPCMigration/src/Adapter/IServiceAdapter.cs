namespace Velrirex.Robot.Platform.IPCMigration.Adapter
{
    /// <summary>
    /// Marks the adapter of the service end.
    /// </summary>
    public interface IServiceAdapter
    {
    }
}
