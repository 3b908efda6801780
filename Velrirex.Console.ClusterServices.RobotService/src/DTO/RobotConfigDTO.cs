using System;

namespace Velrirex.Console.ClusterServices.RobotService.DTO
{
    /// <summary>
    /// The robot config dto
    /// </summary>
    public class RobotConfigDTO
    {
        /// <summary>
        /// Gets or sets the robot identifier.
        /// </summary>
        /// <value>The robot identifier.</value>
        public Guid RobotId { get; set; }

        /// <summary>
        /// Gets or sets the enable log cleaning.
        /// </summary>
        /// <value>The enable log cleaning.</value>
        public bool EnableLogCleaning { get; set; }

        /// <summary>
        /// Gets or sets the enable video cleaning by days.
        /// </summary>
        /// <value>The enable video cleaning by days.</value>
        public bool EnableVideoCleaningByDays { get; set; }

        /// <summary>
        /// Gets or sets the enable video cleaning by size.
        /// </summary>
        /// <value>The enable video cleaning by size.</value>
        public bool EnableVideoCleaningBySize { get; set; }

        /// <summary>
        /// Gets or sets the log retain days.
        /// </summary>
        /// <value>The log retain days.</value>
        public int LogRetainDays { get; set; } = 3;

        /// <summary>
        /// Gets or sets the video retain days.
        /// </summary>
        /// <value>The video retain days.</value>
        public int VideoRetainDays { get; set; } = 3;

        /// <summary>
        /// Gets or sets the video retain size.
        /// </summary>
        /// <value>The video retain size.</value>
        public int VideoRetainSize { get; set; } = 10;

        /// <summary>
        /// Gets or sets the run on startup.
        /// </summary>
        /// <value>The run on startup.</value>
        public bool RunOnStartup { get; set; }

        /// <summary>
        /// Gets or sets the minimize when executing.
        /// </summary>
        /// <value>The minimize when executing.</value>
        public bool MinimizeWhenExecuting { get; set; }

        /// <summary>
        /// Gets or sets the enable error log screenshot.
        /// </summary>
        /// <value>The enable error log screenshot.</value>
        public bool? EnableErrorLogScreenshot { get; set; }

        /// <summary>
        /// Gets or sets the enable pip share clipboard.
        /// </summary>
        /// <value>The enable pip share clipboard.</value>
        public bool? EnablePipShareClipboard { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [enable progress notice].
        /// </summary>
        /// <value><c>true</c> if [enable progress notice]; otherwise, <c>false</c>.</value>
        public bool EnableProgressNotice { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [RDP session hold].
        /// </summary>
        /// <value><c>true</c> if [RDP session hold]; otherwise, <c>false</c>.</value>
        public bool RdpSessionHold { get; set; }

        /// <summary>
        /// Gets or sets the primary screen resolution.
        /// </summary>
        /// <value>The primary screen resolution.</value>
        [System.ComponentModel.DataAnnotations.StringLength(maximumLength: 255)]
        public string PrimaryScreenResolution { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [unlock screen when executing].
        /// </summary>
        /// <value><c>true</c> if [unlock screen when executing]; otherwise, <c>false</c>.</value>
        public bool UnlockScreenWhenExecuting { get; set; }

        /// <summary>
        /// Gets or sets the name of the unlock user.
        /// </summary>
        /// <value>The name of the unlock user.</value>
        [System.ComponentModel.DataAnnotations.StringLength(maximumLength: 255)]
        public string UnlockUserName { get; set; }

        /// <summary>
        /// Gets or sets the unlock password.
        /// </summary>
        /// <value>The unlock password.</value>
        [System.ComponentModel.DataAnnotations.StringLength(maximumLength: 255)]
        public string UnlockPassword { get; set; }

        /// <summary>
        /// Gets or sets the modified at.
        /// </summary>
        /// <value>The modified at.</value>
        public DateTimeOffset? LastModifiedAt { get; set; }

        /// <summary>
        /// Gets or sets the modified by.
        /// </summary>
        /// <value>The modified by.</value>
        public Guid? LastModifiedBy { get; set; }

        /// <summary>
        /// Gets or sets the name of the modified by.
        /// </summary>
        /// <value>The name of the modified by.</value>
        [System.ComponentModel.DataAnnotations.StringLength(maximumLength: 255)]
        public string LastModifiedByName { get; set; }

        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        /// <value>The state.</value>
        public ConfigState State { get; set; }
    }
}
