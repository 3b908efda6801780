/*
 * Plain flags that report a robot's connection state, SDK version and which sync operations it
 * supports.
 */
namespace Velrirex.Console.ClusterServices.RobotService.DTO
{
    public class RobotCapabilitiesDTO
    {
        public bool IsConnected { get; set; }

        public string SdkVersion { get; set; }

        public bool CanSyncConfig { get; set; }

        public bool CanCancelPauseSync { get; set; }

        public bool CanResumeSync { get; set; }
    }
}
