/*
 * Run settings held by JobRecord, Shortcut and TaskScheduler: named arguments, video recording,
 * admin mode, timeout, screenshots and use of a local RDP session.
 */
using Velrirex.Robot.Common.Models;
using System.Collections.Generic;

namespace Velrirex.Robot.Service.Abstractions.Entity
{
    public class RunJobOptions
    {
        /// <summary>
        /// 使用命名参数列表
        /// </summary>
        public List<Argument> Arguments { get; set; }

        /// <summary>
        /// 录制视频参数，向旧版本兼容；
        /// </summary>
        public VideoRecord VideoRecordOption { get; set; }

        /// <summary>
        /// Nullable, so null stays distinct from false.
        /// </summary>
        public bool? RunAsAdmin { get; set; }

        public TimeoutSetting Timeout { get; set; }

        public bool IsNeedScreenshot { get; set; }

        public bool RunInLocalRdpSession { get; set; } = false;


    }

    public sealed class VideoRecord
    {
        /// <summary>
        /// Keeps the recording switch and the recording type together.
        /// </summary>
        public bool EnableRecord { get; set; }
        public Velrirex.Robot.Common.Enums.JobVideoRecordType RecordType { get; set; }
    }
}
