namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// How a scheduled task fires.
    /// </summary>
    public enum TriggerType
    {
        None = 0,
        Once = 1,
        /// <summary>
        /// 每天
        /// </summary>
        Daily = 2,
        /// <summary>
        /// 每周
        /// </summary>
        Weekly = 3,
        /// <summary>
        /// 每月
        /// </summary>
        Monthly = 4,
        /// <summary>
        /// crontab格式
        /// </summary>
        Cron = 5,
    }

    /// <summary>
    /// 包来源
    /// </summary>
    public enum PackageSource
    {
        None = 0,
        Local = 1,
        Console
    }

    /// <summary>
    /// What a scheduled run does when the robot is busy.
    /// </summary>
    public enum OnRobotBusyActionEnum
    {
        Cancel,
        Waiting,
    }

    /// <summary>
    /// 任务计划来源
    /// </summary>
    public enum TaskSchedulerSource
    {
        Local = 0,
        Console
    }
}
