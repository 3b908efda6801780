namespace Velrirex.Console.ClusterServices.RobotService.DTO.Request
{
    /// <summary>
    /// 控制台下发全局配置更新请求
    /// </summary>
    public class UpdateConfigurationRequestDTO
    {
        /// <summary>
        /// 启动清理日志开关
        /// </summary>
        public bool? EnableLogCleaning { get; set; }
        /// <summary>
        /// 日志保留天数
        /// </summary>
        public int? LogRetainDays { get; set; }
        /// <summary>
        /// 是否启动按照本地录像保留天数清理
        /// </summary>
        public bool? EnableVideoCleaningByDays { get; set; }
        /// <summary>
        /// 录像保留天数
        /// </summary>
        public int? VideoRetainDays { get; set; }

        /// <summary>
        /// 是否启动按照本地录像保留大小清理
        /// </summary>
        public bool? EnableVideoCleaningBySize { get; set; }
        /// <summary>
        /// 录像保留大小
        /// </summary>
        public int? VideoRetainSize { get; set; }

        /// <summary>
        /// 机器人开机自启动
        /// </summary>
        public bool? RunOnStartup { get; set; }

        /// <summary>
        /// 执行时最小化
        /// </summary>
        public bool? MinimizeWhenExecuting { get; set; }

        /// <summary>
        /// 报错截屏
        /// </summary>
        public bool? EnableErrorLogScreenshot { get; set; }

        /// <summary>
        /// 远程桌面过程实时查看开发环境
        /// </summary>
        public bool? EnablePipShareClipboard { get; set; }

        /// <summary>
        /// 执行过程中显示都是提示
        /// </summary>
        public bool? EnableProgressNotice { get; set; }

        /// <summary>
        /// 远程桌面退出保持会话
        /// </summary>
        public bool? RdpSessionHold { get; set; }

        /// <summary>
        /// 执行机器人分辨率
        /// </summary>
        public string? PrimaryScreenResolution { get; set; }

        /// <summary>
        /// 执行时自动解锁屏幕
        /// </summary>
        public bool? UnlockScreenWhenExecuting { get; set; }

        /// <summary>
        /// 无人值守用户名
        /// </summary>
        public string? UnlockUserName { get; set; }

        /// <summary>
        /// 无人值守用户密码
        /// </summary>
        public string? UnlockPassword { get; set; }
    }
}
