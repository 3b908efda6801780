using System;

namespace ExecutionService.Abstractions.Enum
{
    /// <summary>
    /// 作业启动类型.
    /// </summary>
    public enum JobStartupType
    {
        /// <summary>
        /// 手动方式.
        /// </summary>
        Manually = 0,

        /// <summary>
        /// 触发器方式.
        /// </summary>
        Trigger,
    }
}
