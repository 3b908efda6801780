using Velrirex.Robot.Service.Abstractions.Model;
using System.Collections.Generic;

namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    /// <summary>
    /// State snapshot returned to the monitor on each heartbeat.
    /// </summary>
    public class MonitorHeartbeatDto
    {
        /// <summary>
        /// 启用的Windows用户名
        /// </summary>
        public List<string> WindowsUsers { get; set; }

        /// <summary>
        /// 每个Package的运行中的任务
        /// </summary>
        public List<JobModel> PerPackageVersionJobs { get; set; }

        /// <summary>
        /// 是否已绑定Console
        /// </summary>
        public bool IsBoundToConsole { get; set; }

        /// <summary>
        /// 全局下一个调度任务
        /// </summary>
        public GlobalTaskSchedulerModel NextTaskScheduler { get; set; }

        /// <summary>
        /// 本地包更新Key
        /// </summary>
        public string LocalPackagesRefreshKey { get; set; }

        /// <summary>
        /// Console包更新Key
        /// </summary>
        public string ConsolePackagesRefreshKey { get; set; }
    }
}
