using System;
using ConsoleVersion = Velrirex.Robot.Common.ConsoleVersion;

namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// Monitor及Console的配置信息集合
    /// </summary>
    [Serializable]
    public class RobotConfigurationDto
    {
        /// <summary>
        /// 语言环境标识
        /// </summary>
        public String CultureName { get; set; }

        /// <summary>
        /// 开机启动监控台
        /// </summary>
        public bool IsRunOnStartup { get; set; }

        /// <summary>
        /// 本地日志存留时间：天数
        /// </summary>
        public Int32 LogStorageMaxDay { get; set; }

        /// <summary>
        /// Days recorded videos are kept; applies when EnableVideoStorageByDay is true.
        /// </summary>
        public Int32 VideoStorageMaxDay { get; set; }

        /// <summary>
        /// Size limit for stored videos; applies when EnableVideoStorageBySize is true.
        /// </summary>
        public Int32 VideoStorageMaxG { get; set; }

        /// <summary>
        /// 是否开启日志存留时间控制
        /// </summary>
        public Boolean EnableLogStorageByDay { get; set; }

        /// <summary>
        /// Turns on the day-based video retention set by VideoStorageMaxDay.
        /// </summary>
        public Boolean EnableVideoStorageByDay { get; set; }

        /// <summary>
        /// Turns on the size-based video retention set by VideoStorageMaxG.
        /// </summary>
        public Boolean EnableVideoStorageBySize { get; set; }

        /// <summary>
        /// 企业版信控制台
        /// </summary>
        public ConsoleVersion EnterpriseConsoleVersion { get; set; }

        /// <summary>
        /// 是否执行后最小化监控台
        /// </summary>
        public bool MinimizeWhenExecuting { get; set; }

        /// <summary>
        /// 是否启用错误时截图
        /// </summary>
        public bool EnableErrorLogScreenshot { get; set; }
        /// <summary>
        /// 是否启用RDP会话保活
        /// </summary>
        public bool RdpSessionHold { get; set; }
        /// <summary>
        /// 启用PIP共享剪切板
        /// </summary>
        public bool EnablePipShareClipboard { get; set; }

        /// <summary>
        /// 启用作业进度提示
        /// </summary>
        public bool EnableProgressNotice { get; set; }

        /// <summary>
        /// 启用控制台控制器
        /// </summary>
        public bool IsConsoleManaged { get; set; }

        /// <summary>
        /// 控制台主屏幕分辨率
        /// </summary>
        /// <remarks>空字符串表示使用系统的实际分辨率，非空则为 (width)x(height) 格式的字符串，单位Pixel</remarks>
        public string PrimaryScreenResolution { get; set; }

        /// <summary>
        /// 是否启用控制台会话保活
        /// </summary>
        public bool ConsoleSessionHold { get; set; }

        /// <summary>
        /// 控制台会话用户口令
        /// </summary>
        /// <remarks>webtime会话保活功能，开启会话保活功能后，会启动控制台会话，必须传入用户密码才能保证功能运行</remarks>
        public string ConsoleSessionUserPassword { get; set; }


        /// <summary>
        /// WebMonitor的用户
        /// </summary>
        public string ConsoleSessionUserName { get; set; }
    }
}
