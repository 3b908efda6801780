namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// 保存任务计划请求
    /// </summary>
    public class SaveTaskSchedulerRequest
    {
        /// <summary>
        /// 任务计划模型
        /// </summary>
        public TaskSchedulerDto Model { get; set; }
    }
    /// <summary>
    /// Schedule definition; only the TriggerModel part that matches TriggerType is meant to be
    /// filled.
    /// </summary>
    public class TaskSchedulerDto
    {
        /// <summary>
        /// 触发器模型
        /// </summary>
        public class TriggerModel
        {
            /// <summary>
            /// 循环方式-每天-间隔
            /// </summary>
            public int Interval { get; set; }

            /// <summary>
            /// 循环方式-每周-指定星期几运行
            /// </summary>
            public WeeklyTriggerModel Weekly { get; set; }

            /// <summary>
            /// 循环方式-每月-日期和月份
            /// </summary>
            public MonthlyTriggerModel Monthly { get; set; }

            /// <summary>
            /// 循环方式-cron表达式
            /// </summary>
            public CronTriggerModel Cron { get; set; }

            /// <summary>
            /// 单次循环方式-执行时间
            /// </summary>
            /// <remarks>只取小时、分钟、秒部分</remarks>
            public System.TimeSpan? ExecuteTime { get; set; }

            /// <summary>
            /// corn表达式触发器
            /// </summary>
            public class CronTriggerModel
            {
                /// <summary>
                /// Cron expression text; its syntax is checked wherever the schedule is evaluated.
                /// </summary>
                public string CronExpression { get; set; }
            }

            /// <summary>
            /// 周循环方式触发器
            /// </summary>
            public class WeeklyTriggerModel
            {
                /// <summary>
                /// 指定星期几运行的多个selection值
                /// </summary>
                /// <remarks>没意义，复选按钮，不支持多选</remarks>
                public System.Collections.Generic.List<System.DayOfWeek> DayOfWeeks { get; set; }
            }

            /// <summary>
            /// 月循环方式触发器
            /// </summary>
            public class MonthlyTriggerModel
            {
                /// <summary>
                /// 日期和月份
                /// </summary>
                /// <remarks>0-2</remarks>
                public EnumLoopType LoopType { get; set; } = EnumLoopType.None;

                /// <summary>
                /// 第几个
                /// </summary>
                /// <remarks>1-5</remarks>
                public int Nth { get; set; }

                /// <summary>
                /// 星期几触发
                /// </summary>
                public System.DayOfWeek? DayOfWeek { get; set; }

                /// <summary>
                /// 月循环方式类型
                /// </summary>
                public enum EnumLoopType
                {
                    /// <summary>
                    /// 空
                    /// </summary>
                    None = 0,
                    /// <summary>
                    /// 每天
                    /// </summary>
                    Daily = 1,
                    /// <summary>
                    /// 每周
                    /// </summary>
                    Weekly = 2,
                }
            }
        }
        /// <summary>
        /// 任务计划id
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// 任务计划名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 包ID
        /// </summary>
        public string PackageId { get; set; }

        /// <summary>
        /// 包名称
        /// </summary>
        public string PackageName { get; set; }
        /// <summary>
        /// 包版本号
        /// </summary>
        public string PackageVersion { get; set; }
        /// <summary>
        /// 包版本ID
        /// </summary>
        public string PackageVersionId { get; set; }
        /// <summary>
        /// 包来源
        /// </summary>
        public PackageSource PackageSource { get; set; }
        /// <summary>
        /// 下一次运行时间
        /// </summary>
        public System.DateTime? NextRunTime { get; set; }
        /// <summary>
        /// Selects which member of Trigger (Interval, Weekly, Monthly, Cron or ExecuteTime)
        /// applies.
        /// </summary>
        public TriggerType TriggerType { get; set; }
        /// <summary>
        /// 触发器
        /// </summary>
        public TriggerModel Trigger { get; set; }
        /// <summary>
        /// 是否启用
        /// </summary>
        public bool Enabled { get; set; }
        /// <summary>
        /// 任务计划开始时间
        /// </summary>
        public System.DateTime StartTime { get; set; }
        /// <summary>
        /// 任务计划结束时间
        /// </summary>
        public System.DateTime? EndTime { get; set; }
        /// <summary>
        /// 任务失败重试次数
        /// </summary>
        public int? RetryOnFailedCount { get; set; }
        /// <summary>
        /// 作业运行选项
        /// </summary>
        public RunJobOptionDto RunJobOption { get; set; }

        /// <summary>
        /// Robot忙碌时的行为
        /// </summary>
        public OnRobotBusyActionEnum OnRobotBusyAction { get; set; }
    }
}
