using System;

namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// 在线控制台全局任务计划
    /// </summary>
    public class GlobalTaskSchedulerDto
    {
        /// <summary>
        /// 任务计划ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 任务计划名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 流程名称
        /// </summary>
        public string PackageName { get; set; }

        /// <summary>
        /// 任务计划来源（服务、进程）
        /// </summary>
        public TaskSchedulerSource Source { get; set; }

        /// <summary>
        /// 工作流名称
        /// </summary>
        public string WorkflowName { get; set; }

        /// <summary>
        /// 下一次运行时间
        /// </summary>
        public DateTime? NextRunTime { get; set; }

        /// <summary>
        /// 是否启用
        /// </summary>
        /// <remarks>Windows服务中不需要计算</remarks>
        public bool Enabled { get; set; }

        /// <summary>
        /// 任务计划开始时间
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// 任务计划结束时间
        /// </summary>
        public DateTime? EndTime { get; set; }

        /// <summary>
        /// 流程打开链接
        /// </summary>
        public string Url { get; set; }
    }
}
