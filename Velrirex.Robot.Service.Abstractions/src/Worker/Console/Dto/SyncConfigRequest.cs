using Velrirex.Robot.Common;
using Velrirex.Robot.Service.Abstractions.Entity;
using Velrirex.Robot.Service.Abstractions.Model;

namespace Velrirex.Robot.Service.Abstractions.Worker.Console.Dto
{
    /// <summary>
    /// Console推送配置
    /// </summary>
    public class SyncConfigRequest
    {
        /// <summary>
        /// 配置
        /// </summary>
        public UserConfigModel Config { get; set; }

        /// <summary>
        /// Console登录用户
        /// </summary>
        public ConsoleUser User { get; set; }
    }

    /// <summary>
    /// Console接收推送配置后返回的信息
    /// </summary>
    public class SycnConfigReceivedReq
    {
        /// <summary>
        /// 启用自动清理历史任务日志
        /// </summary>
        public bool? EnableLogCleaning { get; set; }

        /// <summary>
        /// 任务日志保存天数
        /// </summary>
        public int? LogRetainDays { get; set; }

        /// <summary>
        /// 启用视频自动清理
        /// </summary>
        public bool? EnableVideoCleaningByDays { get; set; }

        /// <summary>
        /// 视频保存天数
        /// </summary>
        public int? VideoRetainDays { get; set; }

        /// <summary>
        /// 启用视频自动清理（根据已使用的量）
        /// </summary>
        public bool? EnableVideoCleaningBySize { get; set; }

        /// <summary>
        /// 视频最大保存（MB）
        /// </summary>
        public int? VideoRetainSize { get; set; }

        /// <summary>
        /// 开机运行
        /// </summary>
        public bool? RunOnStartup { get; set; }

        /// <summary>
        /// 任务执行时最小化
        /// </summary>
        public bool? MinimizeWhenExecuting { get; set; }

        /// <summary>
        /// 获取错误日志截屏
        /// </summary>
        public bool? EnableErrorLogScreenshot { get; set; }

        /// <summary>
        /// 启用画中画优化
        /// </summary>
        public bool? EnablePipShareClipboard { get; set; }

        /// <summary>
        /// 启用任务进度通知
        /// </summary>
        public bool? EnableProgressNotice { get; set; }

        /// <summary>
        /// 启用任务执行完成后继续保持登陆状态
        /// </summary>
        public bool? RdpSessionHold { get; set; }

        /// <summary>
        /// 解锁锁屏
        /// </summary>
        public bool? UnlockScreenWhenExecuting { get; set; }

        /// <summary>
        /// 解锁的的用户名
        /// </summary>
        public string UnlockUserName { get; set; }

        /// <summary>
        /// 解锁的密码
        /// </summary>
        public string UnlockPassword { get; set; }

        /// <summary>
        /// 最后更新时间
        /// </summary>
        public System.DateTime LastUpdateTime { get; set; }

        /// <summary>
        /// 配置Id 
        /// </summary>
        public string ConfigId { get; set; }

        /// <summary>
        /// 运行时分辨率
        /// </summary>
        public string PrimaryScreenResolution { get; set; }  
    }
}
