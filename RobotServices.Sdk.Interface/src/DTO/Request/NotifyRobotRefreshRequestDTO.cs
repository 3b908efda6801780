using System;
using System.Threading.Tasks;

namespace RobotServices.Sdk.Interface.DTO.Request
{
    public class NotifyRobotRefreshRequestDTO
    {
        public NotifyRobotRefreshDataType Type { get; set; }
    }

    /// <summary>
    /// Tells the robot which data to reload.
    /// </summary>
    public enum NotifyRobotRefreshDataType
    {
        TaskScheduler,
        JobStatusChanged,
    }
}
