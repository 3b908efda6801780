/*
 * Shared run options for job requests. Subclasses pass name and sid through the protected
 * constructor and add what to run. These members set recording, admin mode, timeout, screenshots,
 * trigger, arguments and session.
 */
using Velrirex.Robot.Common;
using Velrirex.Robot.Common.Enums;
using Velrirex.Robot.Common.Models;
using Velrirex.Robot.Service.Abstractions.Entity;
using System.Collections.Generic;

namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public abstract class BaseRunJobRequest:UserRequestBase
    {
        protected BaseRunJobRequest(string windowsUserName, string sid): base(windowsUserName,sid)
        {
        }

        public bool EnableRecordVideo { set; get; }
        /// <summary>
        /// 是否使用管理员模式执行任务
        /// </summary>
        public bool? RunAsAdmin { get; set; }

        public JobVideoRecordType VideoRecordType { set; get; }
        public TimeoutSetting Timeout { set; get; }

        /// <summary>
        /// 是否需要截图
        /// </summary>
        public bool IsNeedScreenshot { set; get; }

        public JobTriggeredType TriggeredBy { get; set; }

        /// <summary>
        /// A public field rather than a property, and null until set.
        /// </summary>
        public IEnumerable<Argument> Arguments;

        /// <summary>
        /// 是否在Local RDP Session中执行
        /// </summary>
        public bool RunInLocalRdpSession { get; set; }

        /// <summary>
        /// Console本地会话执行的SessionId
        /// </summary>
        public uint LocalRdpSessionId { get; set; }

        /// <summary>
        /// Nullable, so it can be left unset, unlike LocalRdpSessionId, which is a plain uint and
        /// defaults to 0.
        /// </summary>
        public uint? TargetSessionId { get; set; }
    }
}
