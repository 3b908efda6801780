/*
 * Telemetry event kinds valued 0 to 9; BaseMonitorTelemetry reports Exception and Install through
 * MonitorShutdown.
 */
using System;

namespace Velrirex.Robot.Common.Telemetry
{
    public enum EventType
    {
        Exception = 0,
        BindToConsole = 1,
        RunJobEvent = 2,
        Activate = 3,
        CreateTaskScheduler = 4,
        Install = 5,
        Uninstall = 6,
        Update = 7,
        MonitorStartup = 8,
        MonitorShutdown = 9,
    }
}
