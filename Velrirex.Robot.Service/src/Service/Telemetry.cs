/*
 * Service-side telemetry built on the shared base class. It has a static logger created once for
 * the type, and a public ReportLog that passes client-sent events on to ReportEvent.
 */
using Velrirex.Robot.Common;
using Velrirex.Robot.Common.Telemetry;
using SharedResources;

namespace Velrirex.Robot.Service;

public class Telemetry : BaseServiceTelemetry
{
    private static readonly VelrirexLogger _logger;

    static Telemetry()
    {
        _logger = VelrirexLogger.GetLogger<Telemetry>();
    }

    /// <summary>
    /// All four identity values go unchanged to the base constructor; edition may be null.
    /// </summary>
    public Telemetry(string consoleUserId, string consoleUserName, string userMachineCode, Sku? edition)
        : base(consoleUserId, consoleUserName, userMachineCode, edition)
    {
    }

    /// <summary>
    /// Reports an event sent in by a client, such as the monitor.
    /// </summary>
    public void ReportLog(string eventName, Dictionary<string, string> infos) => ReportEvent(eventName, infos);

    protected override void ReportEvent(string eventName, Dictionary<string, string> infos)
    {
        Task.Run(() =>
        {
        });
    }
}
