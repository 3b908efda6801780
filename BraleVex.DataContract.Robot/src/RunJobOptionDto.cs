using System;
using System.Collections.Generic;
using BraleVex.DataContract.Robot.Enums;

namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// 运行流程选项
    /// </summary>
    public class RunJobOptionDto
    {
        /// <summary>
        /// 入口流程参数
        /// </summary>
        public List<ArgumentItem> Arguments { get; set; }

        /// <summary>
        /// 是否开启录制
        /// </summary>
        public bool EnableRecordVideo { get; set; }

        /// <summary>
        /// 录制模式
        /// </summary>
        public JobVideoRecordType VideoRecordType { get; set; }

        /// <summary>
        /// 是否使用Administrator权限运行
        /// </summary>
        /// <remarks>缺省为True，需要以普通权限运行时显式指定</remarks>
        [Obsolete]
        public bool RunAsAdmin { get; set; }

        /// <summary>
        /// 是否以管理员身份运行
        /// </summary>
        public bool? IsRunAsAdmin { get; set; }

        /// <summary>
        /// 是否需要发生错误时截屏
        /// </summary>
        public bool IsNeedScreenshot { get; set; }
        /// <summary>
        /// 超时设置
        /// </summary>
        public TimeoutSettingDto Timeout { get; set; }

        /// <summary>
        /// 是否本地RDP会话执行
        /// </summary>
        public bool RunInLocalRdpSession { get; set; }

        /// <summary>
        /// 本地RDP会话ID
        /// </summary>
        public uint LocalRdpSessionId { get; set; }
    }
}
