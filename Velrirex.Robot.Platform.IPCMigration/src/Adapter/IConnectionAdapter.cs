namespace Velrirex.Robot.Platform.IPCMigration.Adapter
{
    /// <summary>
    /// Marks a connection adapter, of either end.
    /// </summary>
    public interface IConnectionAdapter
    {
    }
}
