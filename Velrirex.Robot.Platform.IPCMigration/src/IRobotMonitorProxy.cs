/*
 * Monitor-side proxy that exposes the service request calls and the monitor push events together,
 * plus its client connection adapter.
 */
using Velrirex.Robot.Platform.IPCMigration.Adapter;
using Velrirex.Robot.Platform.IPCMigration.Adapter.Robot;
using BraleVex.DataContract;
using BraleVex.DataContract.Robot;
using BraleVex.DataContract.Robot.Enums;

namespace Velrirex.Robot.Platform.IPCMigration
{
    /// <summary>
    /// Monitor端调用Service的API和回调
    /// </summary>
    public interface IRobotMonitorProxy : IServiceApis, IMonitorCallback
    {
        IClientConnectionAdapter ConnectionAdapter { get; }
    }
}
