/*
 * Feature version thresholds parsed as System.Version, so comparisons are numeric: 1.10 sorts
 * above 1.9, unlike string order. The values match the SdkVersion tags on IRobot's sync members.
 */
using System;

namespace RobotServices.Sdk.Interface.Interface
{
    public class RobotSdkCapabilities
    {
        public RobotSdkCapabilities()
        {
        }

        public static readonly Version SyncConfigVersion = new Version("1.3");

        public static readonly Version PauseSyncVersion = new Version("1.6");

        public static readonly Version ResumeSyncVersion = new Version("1.7");
    }
}
