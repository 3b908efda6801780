/*
 * Telemetry module tag; BaseMonitorTelemetry passes Monitor to its base constructor.
 */
namespace Velrirex.Robot.Common.Telemetry
{
    public enum Module
    {
        Service,
        Monitor
    }
}
